/*
 * UpdateElement places the object at offset, with x scaled by the screen's width/height ratio.
 */
using UnityEngine;

public class HudElementController : MonoBehaviour
{
  public Vector3 offset = Vector3.zero;

  public void UpdateElement()
  {
    transform.localPosition = new Vector3(offset.x * Screen.width / Screen.height, offset.y, offset.z);
  }
}
