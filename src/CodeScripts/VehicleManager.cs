/*
 * Spawns the selected vehicle prefab at the tagged spawn point and points the main camera's follow
 * component at it. It also applies per-type camera values and per-level setup. Awake caches the
 * camera and subscribes to game end, so StartGame must run after it, once per level start.
 * bigTruck records whether the BaseVehicle sat on a child object, and both teardown paths read it
 * to pick which object to destroy.
 */
using UnityEngine;

public class VehicleManager : SingletonBehaviour<VehicleManager>
{
  public enum VehicleTypes
  {
    cars,
    boats,
    choppers,
    planes
  }

  public VehicleTypes vehicleType;

  public GameObject[] vehiclePrefabs;

  public BaseVehicle currentVehicle;

  public Transform spawnPoint;

  public CamSmoothFollow playerCamera;

  /// <summary>
  /// True when BaseVehicle was found only on a child, so the BaseVehicle's parent is destroyed
  /// rather than its own object.
  /// </summary>
  bool bigTruck;

  void Awake()
  {
    playerCamera = Camera.main.GetComponent<CamSmoothFollow>();

    GameManager.OnGameEnd += OnGameEnd;

    // Only car mode gets a CarMain component, added at runtime to this manager's object.
    if (vehicleType == VehicleTypes.cars)
      gameObject.AddComponent<CarMain>();
  }
  public void StartGame()
  {
    // Looked up again on each start, since the tagged object can change between levels.
    spawnPoint = GameObject.FindGameObjectWithTag(TagManager.spawnArea).transform;
    if (currentVehicle != null)
    {
      // DestroyImmediate removes the old vehicle at once, before the new one is instantiated in
      // the same call.
      if (bigTruck)
        DestroyImmediate(currentVehicle.transform.parent.gameObject);
      else
        DestroyImmediate(currentVehicle.gameObject);
    }

    // selectedCar indexes vehiclePrefabs directly, so it must be within the array's bounds.
    var go = Instantiate(vehiclePrefabs[GameManager.instance.selectedCar], spawnPoint.position, spawnPoint.rotation) as GameObject;

    currentVehicle = go.GetComponent<BaseVehicle>();
    // Prefabs whose root lacks BaseVehicle fall back to a child search and set bigTruck for
    // teardown.
    if (currentVehicle == null)
    {
      currentVehicle = go.GetComponentInChildren<BaseVehicle>();
      bigTruck = true;
    }
    else
      bigTruck = false;

    playerCamera.target = currentVehicle.transform;
    // Find returns null when the vehicle has no direct child named "Front".
    playerCamera.vehicleFront = currentVehicle.transform.Find("Front");

    if (vehicleType == VehicleTypes.planes)
    {
      // The current level's object may carry a PlaneLevelSetup; without one the plane keeps its
      // own fuel and throttle values.
      PlaneLevelSetup setup = GameManager.instance.gameLevels[GameManager.instance.currentLevel].GetComponent<PlaneLevelSetup>();

      if (setup != null)
      {
        PlaneControl plane = currentVehicle.GetComponent<PlaneControl>();

        plane.fuelTime = setup.fuelTime;

        plane.SetStartThrotle(setup.planeStarThrotle);

        ParkingArea.instance.parkingAreaType = setup.parkingAreaType;
      }
      else
      {
        Debug.LogWarning("Vehicle Manager: expected level setup :(");
      }


      // Vehicle camera values override the follow camera; otherwise it is reset to defaults.
      PlaneCamera camera = currentVehicle.GetComponent<PlaneCamera>();

      if (camera != null)
      {
        playerCamera.distance = camera.distance;
        playerCamera.height = camera.height;
        playerCamera.targetHeightRatio = camera.heightRatio;
      }
      else
      {
        playerCamera.ResetToDefaults();
      }
    }

    if (vehicleType == VehicleTypes.boats)
    {
      // Boat and chopper camera scripts are read from the spawned root, not from currentVehicle,
      // which differ when bigTruck is set.
      BoatCamera camera = go.GetComponent<BoatCamera>();

      if (camera != null)
      {
        playerCamera.distance = camera.distance;
        playerCamera.height = camera.height;
        playerCamera.targetHeightRatio = camera.heightRatio;

        playerCamera.topCameraOffset = camera.topCameraOffset;

      }
      else
      {
        Debug.LogWarning("Missing boat camera script, leaving default setup");
        playerCamera.ResetToDefaults();
      }
    }

    if (vehicleType == VehicleTypes.cars)
    {
      CarCameras camera = currentVehicle.GetComponent<CarCameras>();

      if (camera != null)
      {
        playerCamera.distance = camera.viewDistance;
        playerCamera.height = camera.viewHeight;
        playerCamera.targetHeightRatio = camera.targetHeightRatio;

        playerCamera.topCameraOffset = camera.topCameraOffset;

      }
      else
      {
        Debug.LogWarning("Missing car camera script, leaving default setup");
        playerCamera.ResetToDefaults();
      }
    }

    if (vehicleType == VehicleTypes.choppers)
    {

      ChopperCamera camera = go.GetComponent<ChopperCamera>();

      ChopperLevelSetup chopperSetup = GameManager.instance.gameLevels[GameManager.instance.currentLevel].GetComponent<ChopperLevelSetup>();

      // Without a ChopperLevelSetup the parking area type is left as it was.
      if (chopperSetup != null)
        ParkingArea.instance.parkingAreaType = chopperSetup.parkingAreaType;

      if (camera != null)
      {
        playerCamera.distance = camera.distance;
        playerCamera.height = camera.height;
        playerCamera.targetHeightRatio = camera.heightRatio;

        playerCamera.topCameraOffset = camera.topCameraOffset;
      }
      else
      {
        Debug.LogWarning("Missing chopper camera script, leaving default setup");
        playerCamera.ResetToDefaults();
      }
    }
  }

  void OnGameEnd(bool win)
  {
    if (bigTruck)
      Destroy(currentVehicle.transform.parent.gameObject);
    else
      Destroy(currentVehicle.gameObject);

    // Cleared so the next StartGame skips its own destroy step for this vehicle.
    currentVehicle = null;
  }
}
