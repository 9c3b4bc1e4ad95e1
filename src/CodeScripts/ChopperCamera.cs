/*
 * Holds chopper camera settings as inspector fields, with no behavior of its own.
 */
using UnityEngine;

public class ChopperCamera : MonoBehaviour
{
  public float distance = 12f;
  public float height = 6f;
  public float heightRatio = 0.3f;
  public Vector3 topCameraOffset = new Vector3(0, 25, -5);
}
