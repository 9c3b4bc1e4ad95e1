/*
 * Copies the Vertical input axis into gasValue every frame.
 */
using UnityEngine;

public class TouchSteering : SingletonBehaviour<TouchSteering>
{
  public float gasValue;

  void Update()
  {
    gasValue = Input.GetAxis("Vertical");
  }
}
