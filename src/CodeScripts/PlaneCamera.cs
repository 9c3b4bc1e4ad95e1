/*
 * Holds plane camera settings as inspector fields, with no behavior of its own.
 */
using UnityEngine;

public class PlaneCamera : MonoBehaviour
{
  public float distance = 15f;
  public float height = 5f;
  public float heightRatio = 0.3f;
}
