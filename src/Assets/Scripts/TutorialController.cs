/*
 * Shows the tutorial's parking hint or end screen on request; nothing here hides them.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
	public GameObject parkingHint;
	public GameObject tutorialEnd;

	public void ShowParking()
	{
		parkingHint.SetActive(true);
	}

	public void ShowTutorialEnd()
	{
		tutorialEnd.SetActive(true);
	}
}
