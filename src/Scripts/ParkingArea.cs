/*
 * Runs the parking stage of a round. On game start it collects the tagged checkpoints in name
 * order, hides the parking spot and enables itself. Checkpoints must be passed in that order
 * through TryToCheckPoint, and once all are passed the spot appears and canPark turns on. Update
 * then scores the vehicle's distance and heading against the spot's center each frame. LateUpdate
 * ends the round as a win, either when a stopped vehicle is inside the spot (collider type) or
 * when the score, stop and input conditions hold.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ParkingArea : SingletonBehaviour<ParkingArea>
{

    public enum ParkingAreaTypes
    {
        particles,
        ghosts,
        collider,
        passThrough
    }

    public ParkingAreaTypes parkingAreaType;

    private BaseVehicle vehicle;

    public Transform parkingAreaCenter;

    public float minPosition = .5f;
    public float maxPosition = 6;
    public float minAngle = 3;
    public float maxAngle = 14;

    public float winningAcc = 75f;

    public int distanceAcc;
    public int angleAcc;
    public int totalAcc;

    public int checkpointIdx;

    List<GameObject> vehicleGhosts = new List<GameObject>();
    public List<Transform> checkpoints = new List<Transform>();

    /// <summary>
    /// Slope and intercept pairs, set in Awake, that map distance and angle to scores from 0 to
    /// 100.
    /// </summary>
    float a, b, aa, bb;
    Vector3 carPosition;
    float distance, angle;

    bool gameEnd;

    public bool canPark;

    int _checkPointsCount;

    public bool playerInParkingArea;
    public Map minimap;

    bool inputActive;

    Vector3 areaPosition
    {
        get
        {
            return new Vector3(parkingAreaCenter.position.x, 0f, parkingAreaCenter.position.z);
        }
    }

    public int checkPointsCount
    {
        get
        {
            return _checkPointsCount;
        }

        set
        {
            _checkPointsCount = value;
            GUIController.instance.UpdateCheckpointAmount(_checkPointsCount, checkpoints.Count);
        }
    }

    void Awake()
    {
        // With the defaults, a = 100 / (0.5 - 6) ≈ -18.18 and b ≈ 109.09, so a distance of 0.5
        // scores 100 and a distance of 3.25 scores about 50.
        a = 100f / (minPosition - maxPosition);
        b = -a * maxPosition;

        // With the defaults, aa ≈ 9.09 and bb ≈ -27.27, so 3° gives 0 and 14° gives 100. This
        // score is a penalty that is subtracted later.
        aa = 100f / (maxAngle - minAngle);
        bb = -aa * minAngle;

        // This value holds only until OnGameStart, which resets it by vehicle type.
        if (parkingAreaType != ParkingAreaTypes.collider)
            playerInParkingArea = true;

        GameManager.OnGameStart += OnGameStart;
        GameManager.OnGameEnd += OnGameEnd;

        // While disabled, Unity skips Update and LateUpdate, so nothing is scored before
        // OnGameStart enables the component.
        enabled = false;
    }

    void OnGameStart()
    {

        canPark = false;
        gameEnd = false;

        vehicle = VehicleManager.instance.currentVehicle;

        parkingAreaCenter = GameObject.FindGameObjectWithTag(TagManager.parkingArea).transform;

        if (VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.boats || VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.cars)
            playerInParkingArea = true;
        else
            playerInParkingArea = false;

        minimap.UpdateParkingAreaPosition(parkingAreaCenter.position);
        minimap.HideParkingArea();

        if (parkingAreaType == ParkingAreaTypes.ghosts)
        {
            vehicleGhosts.Clear();

            foreach (Transform ghost in parkingAreaCenter)
            {
                vehicleGhosts.Add(ghost.gameObject);
                ghost.gameObject.SetActive(false);
            }

            // The children are sorted by name so that the selectedCar index picks the matching
            // ghost. This means child names must sort in car-selection order.
            vehicleGhosts.Sort(delegate (GameObject x, GameObject y)
            {
                return string.Compare(x.gameObject.name, y.gameObject.name);
            });

            if (vehicleGhosts[GameManager.instance.selectedCar] != null)
                vehicleGhosts[GameManager.instance.selectedCar].SetActive(true);
        }

        // The spot stays hidden until every checkpoint has been passed.
        parkingAreaCenter.gameObject.SetActive(false);

        checkpoints.Clear();
        checkpointIdx = 0;

        foreach (GameObject checkpoint in GameObject.FindGameObjectsWithTag(TagManager.checkpoint))
        {
            checkpoints.Add(checkpoint.transform);
        }

        // Name order sets the order in which TryToCheckPoint requires the checkpoints to be
        // passed.
        checkpoints.Sort(delegate (Transform x, Transform y)
        {
            return string.Compare(x.gameObject.name, y.gameObject.name);
        });

        minimap.SetCheckpoints(checkpoints);

        // This must come after the checkpoints are filled, because the setter sends
        // checkpoints.Count to the GUI.
        checkPointsCount = 0;

        enabled = true;
    }

    public void UpdateCheckpointState(Transform checkpoint)
    {
        minimap.RemoveCheckpoint(checkpoints.IndexOf(checkpoint));
    }


    void OnGameEnd(bool win)
    {
        enabled = false;
    }

    /// <summary>
    /// Only the expected checkpoint advances the index. After the last one, parking opens;
    /// otherwise the next checkpoint is shown. The return value tells whether the checkpoint was
    /// accepted.
    /// </summary>
    public bool TryToCheckPoint(Transform checkpoint)
    {
        if (checkpoints[checkpointIdx] == checkpoint)
        {
            checkpointIdx++;
            if (checkpointIdx == checkpoints.Count)
            {
                canPark = true;
                parkingAreaCenter.gameObject.SetActive(true);
            }
            else
            {
                checkpoints[checkpointIdx].gameObject.SetActive(true);
            }

            return true;
        }

        return false;
    }

    public void BackOneCheckpoint()
    {
        // When canPark is true, checkpointIdx equals the checkpoint count, so decrementing it
        // re-shows the last checkpoint.
        if (canPark)
        {
            checkpointIdx--;
            checkpoints[checkpointIdx].gameObject.SetActive(true);
        }
        else
        {
            checkpoints[checkpointIdx].gameObject.SetActive(false);
            // The clamp keeps the index at 0. At index 0 the same checkpoint is hidden and then
            // shown again.
            checkpointIdx = Mathf.Clamp(checkpointIdx - 1, 0, checkpoints.Count);
            checkpoints[checkpointIdx].gameObject.SetActive(true);
        }

        canPark = false;
    }

    public Transform CurrentCheckpoint()
    {
        return checkpoints[checkpointIdx].transform;
    }

    void Update()
    {
        // The vehicle stays null until the first game start.
        if (vehicle == null)
            return;

        if (canPark)
        {
            carPosition = vehicle.transform.position;
            // Both points are flattened to y = 0, so height does not affect the distance.
            carPosition.y = 0;

            distance = Vector3.Distance(carPosition, areaPosition);

            angle = Vector3.Angle(vehicle.transform.forward, parkingAreaCenter.forward);

            distanceAcc = Mathf.Clamp((int)(a * distance + b), 0, 100);
            angleAcc = Mathf.Clamp((int)(aa * angle + bb), 0, 100);

            // Example: distance 0.5 gives 100 and an angle of 8.5° gives 50, so the total is 50.
            totalAcc = Mathf.Clamp(distanceAcc - angleAcc, 0, 100);
        }
        else
        {
            // The checkPointsCount counter opens parking on its own, separately from
            // checkpointIdx. Resetting totalAcc makes this frame's LateUpdate hide the progress
            // bar.
            if (checkPointsCount >= checkpoints.Count)
            {
                GUIController.instance.panelTutorial.GetComponent<TutorialController>().ShowParking();

                canPark = true;

                totalAcc = 0;

                parkingAreaCenter.gameObject.SetActive(true);
                minimap.ShowParkingArea();
            }
        }
    }

    void LateUpdate()
    {
        if (!canPark)
            return;

        if (parkingAreaType == ParkingAreaTypes.collider)
        {
            // In collider mode, accuracy is ignored: entering the spot and stopping is enough to
            // win.
            if (playerInParkingArea && vehicle.MostlyStopped())
            {
                gameEnd = true;
                VehicleManager.instance.playerCamera.SwitchToGameOverCamera(CamSmoothFollow.GameOverCameraTypes.normal);
                GameManager.instance.GameOver(true);
                return;
            }
        }
        else if (totalAcc > 25)
        {
            // For boats and cars, any nonzero gas counts as input; choppers and planes never
            // count. Other vehicle types keep the previous value.
            if (VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.boats || VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.cars)
                inputActive = TouchSteering.instance.gasValue != 0f;
            else if (VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.choppers || VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.planes)
                inputActive = false;

            if (playerInParkingArea)
                GUIController.instance.UpdateProgressBar(totalAcc / 100f, vehicle.speed, inputActive);

            // gameEnd stops GameOver from being called again on later frames.
            if (totalAcc > winningAcc && !gameEnd && vehicle.MostlyStopped() && !inputActive && playerInParkingArea)
            {
                gameEnd = true;
                GameManager.instance.GameOver(true);
            }
        }
        else
        {
            // Below a score of 25, the progress bar is hidden.
            GUIController.instance.DisableProgressBar();
        }
    }
}
