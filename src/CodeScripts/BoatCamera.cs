/*
 * Holds boat camera settings as inspector fields, with no behavior of its own.
 */
using UnityEngine;

public class BoatCamera : MonoBehaviour
{
  public float distance = 10f;
  public float height = 4f;
  public float heightRatio = 0.5f;
  public Vector3 topCameraOffset = new Vector3(0, 20, -5);
}
