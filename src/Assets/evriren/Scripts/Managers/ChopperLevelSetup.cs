/*
 * Holds a parking area type chosen in the Inspector for a level.
 */
using UnityEngine;

public class ChopperLevelSetup : MonoBehaviour
{

	public ParkingArea.ParkingAreaTypes parkingAreaType;

}
