/*
 * Keeps this object one unit in front of a GUI camera, shifted by an offset along the camera's
 * axes, facing back at it, and parented to it so it follows. Start defaults to the main camera and
 * refreshes child HUD elements before positioning.
 */
using UnityEngine;

[ExecuteInEditMode()]
[AddComponentMenu("GUI/GUIPositionController")]

public class GUIPositionController : MonoBehaviour
{
  public Camera guiCamera;
  public Vector3 PositionOffset = Vector3.zero;

  void Start()
  {
    if (guiCamera == null)
    {
      guiCamera = Camera.main;
    }

    Vector3 position = guiCamera.transform.position;

    position += guiCamera.transform.forward;

    transform.position = position;

    HudElementController[] hudElements = this.GetComponentsInChildren<HudElementController>();

    foreach (HudElementController element in hudElements)
    {        
      element.UpdateElement();     
    }

    SetControllerPosition();
  }

  void Update()
  {
  }

  public void SetControllerPosition()
  {
    UpdateController();
    transform.parent = guiCamera.transform;
  }

  public void UpdateController()
  {
    if (guiCamera != null)
    {
      Vector3 controllerPosition = guiCamera.transform.position;
      controllerPosition += guiCamera.transform.forward;
      // The offset is camera-relative: (0.5, 0, 0) lands half a unit to the camera's right of the
      // point ahead.
      controllerPosition += (PositionOffset.x * guiCamera.transform.right) +
                            (PositionOffset.y * guiCamera.transform.up) +
                            (PositionOffset.z * guiCamera.transform.forward);

      transform.position = controllerPosition;
      // This object's forward points toward the camera, and its up matches the camera's.
      transform.LookAt(transform.position - guiCamera.transform.forward, guiCamera.transform.up);
    }
  }
}
