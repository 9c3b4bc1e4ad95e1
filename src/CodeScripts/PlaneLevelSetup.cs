/*
 * Per-level plane settings, read from the level object when a plane spawns.
 */
using UnityEngine;

public class PlaneLevelSetup : MonoBehaviour
{
  public float planeStarThrotle;
  public ParkingArea.ParkingAreaTypes parkingAreaType;
  public float fuelTime = 60;
}
