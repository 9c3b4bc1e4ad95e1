/*
 * Counts down seconds in real time each time the object is enabled, and at zero calls
 * CloseVideoPanels once, unless StopCount stops the count first.
 */
using UnityEngine;

public class Clock : MonoBehaviour
{
	public float seconds = 10;

	float timeLeft;
	bool counting;

	void OnEnable()
	{
		timeLeft = seconds;
		counting = true;
	}

	void Update()
	{
		if (counting)
		{
			timeLeft -= RealTime.deltaTime;
			if (timeLeft <= 0)
			{
				counting = false;
				GUIController.instance.CloseVideoPanels();
			}
		}
	}

	public void StopCount()
	{
		counting = false;
	}
}
