// The host's part of Unity: the game's scenes by build index, each built with what the
// scripts' inspector fields and look-ups need (0: the loading screen, 1: the game).
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds scene objects by build index: 0 is a loading screen and any other index is the game
/// scene. The game scene gets a tagged camera, a GUI whose panels and widgets are created from
/// GUIController's public fields by reflection, a HUD, a GameManager with eleven levels, a
/// VehicleManager with three vehicles of the chosen type, a parking area with a minimap, and the
/// singleton components the scripts look up. Child is the base helper that Panel, Widget, Place,
/// BuildLevel and Vehicle build on.
/// </summary>
public static class Scenes
{
    public static void Build(int index, VehicleManager.VehicleTypes vehicleType)
    {
        if (index == 0)
        {
            var loading = new GameObject("LoadingScreen");
            loading.AddComponent<LoadingScreen>().splash = loading.AddComponent<GUITexture>();
            return;
        }

        // The MainCamera tag is what Camera.main searches for.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<CamSmoothFollow>();
        camera.transform.position = new Vector3(0, 5, -10);

        BuildGui();

        var hud = new GameObject("HUD");
        hud.AddComponent<GUIPositionController>();
        // HudElementController multiplies x by width/height, so at 1280×720 this -0.4 becomes
        // about -0.71.
        Child("Steering", hud.transform).AddComponent<HudElementController>().offset = new Vector3(-0.4f, -0.3f, 0);

        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.levelsContainer = Child("Levels", gameManager.transform).transform;
        // One target time per level: 20 s for level 0, rising by 5 to 70 s for level 10. Timer
        // scores against these.
        gameManager.targetTimes = Enumerable.Range(0, 11).Select(i => 20f + 5 * i).ToArray();
        gameManager.musicSound = new AudioClip();
        gameManager.winSound = new AudioClip();
        // Eleven levels, 0 to 10, matching the eleven target times and the level buttons BuildGui
        // makes.
        for (int i = 0; i <= 10; i++)
        {
            BuildLevel(i, gameManager.levelsContainer, vehicleType);
        }

        var vehicles = new GameObject("VehicleManager").AddComponent<VehicleManager>();
        vehicles.vehicleType = vehicleType;
        // Three vehicles of the same type, named like "cars 0" to "cars 2".
        vehicles.vehiclePrefabs = Enumerable.Range(0, 3).Select(i => Vehicle(vehicleType, i)).ToArray();

        var parkingArea = new GameObject("ParkingArea").AddComponent<ParkingArea>();
        parkingArea.parkingAreaType = ParkingArea.ParkingAreaTypes.ghosts;
        parkingArea.minimap = Child("Map", parkingArea.transform).AddComponent<Map>();
        parkingArea.minimap.parkingMarker = Child("Parking marker", parkingArea.minimap.transform);

        new GameObject("TouchSteering").AddComponent<TouchSteering>();
        new GameObject("AdsManager").AddComponent<AdsManager>();
        new GameObject("ShopController").AddComponent<ShopController>();
    }

    /// <summary>
    /// localPosition is zeroed after parenting so the child sits on its parent. Place and Vehicle
    /// set real positions afterwards.
    /// </summary>
    static GameObject Child(string name, Transform parent)
    {
        var child = new GameObject(name);
        child.transform.parent = parent;
        child.transform.localPosition = Vector3.zero;
        return child;
    }

    /// <summary>
    /// Every panel made by Panel has this Content child, and widgets are placed under it.
    /// </summary>
    static Transform Content(GameObject panel)
    {
        return panel.transform.Find("Content");
    }

    static GameObject Panel(string name, Transform root)
    {
        GameObject panel = Child(name, root);
        panel.AddComponent<PanelAnimation>();
        Child("Content", panel.transform);
        return panel;
    }

    static void BuildGui()
    {
        var root = new GameObject("UI Root");
        root.AddComponent<UIRoot>();
        GUIController gui = root.AddComponent<GUIController>();
        // Only public fields not marked HideInInspector are used, and the loops below fill them by
        // field type and name.
        FieldInfo[] fields = typeof(GUIController).GetFields().Where(f => !f.IsDefined(typeof(HideInInspector))).ToArray();

        // Each public GameObject field whose name starts with panel becomes a panel object with
        // that name, e.g. panelGame.
        foreach (FieldInfo field in fields.Where(f => f.Name.StartsWith("panel") && f.FieldType == typeof(GameObject)))
        {
            field.SetValue(gui, Panel(field.Name, root.transform));
        }
        // The type check above skips this GameObject[] field, so the three help panels are made
        // here as panelHelp1 to panelHelp3.
        gui.panelsHelp = Enumerable.Range(1, 3).Select(i => Panel("panelHelp" + i, root.transform)).ToArray();
        gui.panelMoreGames.SetActive(false);
        foreach (GameObject help in gui.panelsHelp)
        {
            help.SetActive(false);
        }
        // These holders must exist before the widget loop, because WidgetParent puts the
        // progress-bar and checkpoint-timer widgets under them.
        gui.checkpointTimer = Child("checkpointTimer", Content(gui.panelGame));
        gui.progressBar = Child("progressBar", Content(gui.panelGame));

        // Every UILabel or UISprite field gets a widget object named after the field, under the
        // parent WidgetParent picks from that name.
        foreach (FieldInfo field in fields.Where(f => f.FieldType == typeof(UILabel) || f.FieldType == typeof(UISprite)))
        {
            field.SetValue(gui, Widget(field.FieldType, field.Name, WidgetParent(gui, field.Name)));
        }
        gui.summaryStars = Enumerable.Range(1, 3).Select(i => (UISprite)Widget(typeof(UISprite), "Star" + i, Content(gui.panelSummary))).ToArray();
        gui.worldRanks = new[] { (UILabel)Widget(typeof(UILabel), "worldRank", Content(gui.panelSummary)) };

        gui.levelGrid = Child("levelGrid", Content(gui.panelLevels)).transform;
        // Makes buttons Level00 to Level10. Each has a number label and an Info holder with a
        // score label, a Lock and three stars that start disabled.
        for (int i = 0; i <= 10; i++)
        {
            Transform button = Child("Level" + i.ToString("00"), gui.levelGrid).transform;
            ((UILabel)Widget(typeof(UILabel), "Label - level", button)).text = i.ToString();
            Transform info = Child("Info", button).transform;
            Widget(typeof(UILabel), "Label - score", info);
            Child("Lock", info);
            Transform stars = Child("Stars", info).transform;
            for (int s = 1; s <= 3; s++)
            {
                Widget(typeof(UISprite), "Star" + s, stars).GetComponent<UISprite>().enabled = false;
            }
        }

        TutorialController tutorial = gui.panelTutorial.AddComponent<TutorialController>();
        tutorial.parkingHint = Child("parkingHint", Content(gui.panelTutorial));
        tutorial.tutorialEnd = Child("tutorialEnd", Content(gui.panelTutorial));
        tutorial.parkingHint.SetActive(false);
        tutorial.tutorialEnd.SetActive(false);
        Child("Clock", Content(gui.panelVideoAddProtection)).AddComponent<Clock>();
        // Timer's Awake reads GUIController.instance, so Timer is added only after the
        // GUIController exists.
        gui.panelGame.AddComponent<Timer>();
    }

    /// <summary>
    /// Checks run in order, so the summaryFailed prefix is tested before summary. Names that match
    /// nothing go under panelGame's Content.
    /// </summary>
    static Transform WidgetParent(GUIController gui, string field)
    {
        if (field.StartsWith("summaryFailed"))
            return Content(gui.panelSummaryFailed);
        if (field.StartsWith("summary"))
            return Content(gui.panelSummary);
        if (field == "levelsToUnlock")
            return Content(gui.panelVideoUnlockLevels);
        if (field.StartsWith("protections"))
            return Content(gui.panelContinue);
        if (field.StartsWith("parking") || field == "progressBarValue")
            return gui.progressBar.transform;
        if (field == "checkpointTimerAmount")
            return gui.checkpointTimer.transform;
        if (field == "bigLevel")
            return Child("bigLevelHolder", Content(gui.panelGame)).transform;
        return Content(gui.panelGame);
    }

    static Component Widget(System.Type type, string name, Transform parent)
    {
        GameObject widget = Child(name, parent);
        // Any type other than UILabel gets a UISprite.
        return type == typeof(UILabel) ? widget.AddComponent<UILabel>() : (Component)widget.AddComponent<UISprite>();
    }

    static void BuildLevel(int index, Transform container, VehicleManager.VehicleTypes vehicleType)
    {
        GameObject level = Child("Level" + index.ToString("00"), container);
        // Plane and chopper levels get a setup component, while car and boat levels get none.
        if (vehicleType == VehicleManager.VehicleTypes.planes)
        {
            PlaneLevelSetup setup = level.AddComponent<PlaneLevelSetup>();
            setup.planeStarThrotle = 0.5f;
            setup.parkingAreaType = ParkingArea.ParkingAreaTypes.ghosts;
        }
        if (vehicleType == VehicleManager.VehicleTypes.choppers)
        {
            level.AddComponent<ChopperLevelSetup>().parkingAreaType = ParkingArea.ParkingAreaTypes.ghosts;
        }

        Place(Child("SpawnPoint", level.transform), TagManager.spawnArea, 0, 0, 0);
        // x cycles 0, 10, 20 with index % 3, z is 40 + 5·index, and heading cycles 0, 90, 180,
        // 270. Level 5 gives x 20, z 65, heading 90.
        GameObject parking = Place(Child("ParkingArea", level.transform), TagManager.parkingArea, 10 * (index % 3), 40 + 5 * index, 90 * (index % 4));
        for (int g = 0; g < 3; g++)
        {
            Child("Ghost" + g, parking.transform);
        }

        Transform checkpoints = Child("Checkpoints", level.transform).transform;
        // Even levels get two checkpoints and odd levels three, each at (5c, 10c): Checkpoint2 is
        // at x 10, z 20.
        for (int c = 1; c <= 2 + index % 2; c++)
        {
            Place(Child("Checkpoint" + c, checkpoints), TagManager.checkpoint, 5 * c, 10 * c, 0);
        }

        // Sends the host's collide Obstacle command to an object with CollisionRespawn.
        Place(Child("Obstacle", level.transform), "Untagged", -5, 15, 0).AddComponent<CollisionRespawn>();
    }

    static GameObject Place(GameObject go, string tag, float x, float z, float heading)
    {
        go.tag = tag;
        go.transform.position = new Vector3(x, 0, z);
        go.transform.rotation = Quaternion.Euler(0, heading, 0);
        return go;
    }

    static GameObject Vehicle(VehicleManager.VehicleTypes vehicleType, int index)
    {
        var vehicle = new GameObject(vehicleType + " " + index);
        vehicle.AddComponent<Rigidbody>();
        BaseVehicle baseVehicle = vehicle.AddComponent<BaseVehicle>();
        baseVehicle.engineSound = vehicle.AddComponent<AudioSource>();
        // A Front marker 2 units ahead along the vehicle's own z.
        Child("Front", vehicle.transform).transform.localPosition = new Vector3(0, 0, 2);
        // Each type adds its own camera settings component, and planes also get PlaneControl.
        switch (vehicleType)
        {
            case VehicleManager.VehicleTypes.cars:
                vehicle.AddComponent<CarCameras>();
                break;
            case VehicleManager.VehicleTypes.boats:
                vehicle.AddComponent<BoatCamera>();
                break;
            case VehicleManager.VehicleTypes.choppers:
                vehicle.AddComponent<ChopperCamera>();
                break;
            case VehicleManager.VehicleTypes.planes:
                vehicle.AddComponent<PlaneCamera>();
                vehicle.AddComponent<PlaneControl>();
                break;
        }
        PlayerLoop.Prefab(vehicle);
        return vehicle;
    }
}
