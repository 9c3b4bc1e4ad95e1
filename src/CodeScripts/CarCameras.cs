/*
 * Holds car camera settings as inspector fields, with no behavior of its own.
 */
using UnityEngine;

public class CarCameras : MonoBehaviour
{
  public float viewDistance = 6f;
  public float viewHeight = 3f;
  public float targetHeightRatio = 0.5f;
  public Vector3 topCameraOffset = new Vector3(0, 15, -4);
}
