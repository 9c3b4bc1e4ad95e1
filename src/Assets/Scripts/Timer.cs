/*
 * Counts scaled seconds while in a game, reset at each game start, and scores them: 3 within the
 * level's target time, 2 within twice it, otherwise 1. 45 s against a target of 30 gives 2.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
	public float guiTime;

	public int score
	{
		get
		{
			float targetTime = GameManager.instance.targetTimes[GameManager.instance.currentLevel];
			return guiTime <= targetTime ? 3 : guiTime <= 2 * targetTime ? 2 : 1;
		}
	}

	void Awake()
	{
		GUIController.instance.timer = this;
		GameManager.OnGameStart += OnGameStart;
	}

	void OnGameStart()
	{
		guiTime = 0;
	}

	void Update()
	{
		if (GameManager.instance.inGame)
		{
			guiTime += Time.deltaTime;
		}
	}
}
