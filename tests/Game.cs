// Starts the game as the example does: quits the last run, then a new process's start
// (static state anew), on a fresh install or on the progress the last run saved.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Helpers that drive the game one 0.02 s frame at a time; the accessors read the singletons on
/// every call, so after each Start they see that run's new instances.
/// </summary>
public static class Game
{
    public static GUIController Gui { get { return GUIController.instance; } }
    public static GameManager Manager { get { return GameManager.instance; } }
    public static ParkingArea Parking { get { return ParkingArea.instance; } }
    public static BaseVehicle Vehicle { get { return VehicleManager.instance.currentVehicle; } }
    /// <summary>
    /// The object of the level whose index is currentLevel, so it only means something once a
    /// mission has chosen a level.
    /// </summary>
    public static Transform Level { get { return Manager.gameLevels[Manager.currentLevel].transform; } }

    public static void Start(VehicleManager.VehicleTypes vehicleType = VehicleManager.VehicleTypes.cars, bool freshInstall = true)
    {
        // Quitting and running one frame end the previous run before its statics are reset.
        Application.Quit();
        PlayerLoop.Frame(0.02f);
        // initial is captured once, on the first Start, and reused, so every later Start resets to
        // the same values.
        foreach (KeyValuePair<FieldInfo, object> field in initial ?? (initial = Statics()))
        {
            object value = field.Value;
            // Null, value types and delegates are put back as they are; any other object is
            // replaced by a new one of its runtime type, so a list that a run filled starts empty
            // again.
            field.Key.SetValue(null, value == null || value is ValueType || value is Delegate ? value : Activator.CreateInstance(value.GetType()));
        }
        if (freshInstall)
        {
            // With freshInstall false, the prefs left by the last run, or written by the test
            // between two starts, are what the game loads.
            PlayerPrefs.DeleteAll();
        }
        // Scenes are built by index for the chosen vehicle type, and three frames let start-up run
        // before the test looks.
        PlayerLoop.Start(index => Scenes.Build(index, vehicleType));
        Frames(3);
    }

    static Dictionary<FieldInfo, object> initial;

    // the game's statics as their type initializers leave them, so that each start is a new process's
    static Dictionary<FieldInfo, object> Statics()
    {
        // Takes every static field of the assembly that holds GameManager, skipping open generic
        // types, names starting with "<", constants and readonly fields; RunClassConstructor makes
        // sure the type initializer has run before each value is read.
        return typeof(GameManager).Assembly.GetTypes()
            .Where(t => !t.IsGenericTypeDefinition && !t.Name.StartsWith("<"))
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .ToDictionary(f => f, f =>
            {
                RuntimeHelpers.RunClassConstructor(f.DeclaringType.TypeHandle);
                return f.GetValue(null);
            });
    }

    /// <summary>
    /// Each frame is 0.02 s, so 50 frames are one second.
    /// </summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerLoop.Frame(0.02f);
        }
    }

    public static void Press(KeyCode key)
    {
        // The key stays down for the one frame that follows, so the game's Update sees it.
        Input.SetKeyDown(key);
        Frames(1);
    }

    public static void Select(string name)
    {
        // Sets the touched object as the UI would, because SelectLevel reads it from UICamera.
        UICamera.selectedObject = GameObject.Find(name);
        Gui.SelectLevel();
    }

    public static void Play(int level, GameManager.GameModes mode = GameManager.GameModes.normal)
    {
        Manager.selectedMode = mode;
        Gui.EnterChooseMode();
        Gui.EnterLevels();
        // Pads the level number to two digits, so level 1 becomes "Level01".
        Select("Level" + level.ToString("00"));
        Frames(1);
    }

    public static Transform Checkpoint(int number)
    {
        // Checkpoint names are not padded, so number 3 becomes "Checkpoint3".
        return Level.Find("Checkpoints").Find("Checkpoint" + number);
    }

    public static void ReachCheckpoints()
    {
        // Goes from 1 up to the count, because checkpoints are only taken in order.
        for (int c = 1; c <= Parking.checkpoints.Count; c++)
        {
            Parking.TryToCheckPoint(Checkpoint(c));
        }
    }

    // the vehicle's physics puts it at the parking area, offset and turned from it
    public static void MoveToParking(float offset = 0, float turn = 0)
    {
        Transform area = Level.Find("ParkingArea");
        // Moves along the area's right axis through the rigidbody, and sets the turn directly on
        // the transform.
        Vehicle.rigidbody.MovePosition(area.position + area.right * offset);
        Vehicle.transform.rotation = area.rotation * Quaternion.Euler(0, turn, 0);
    }

    public static void Crash()
    {
        // The collision is against the level's "Obstacle" object, and a frame follows so the game
        // can react.
        Vehicle.gameObject.SendMessage("OnCollisionEnter", new Collision(Level.Find("Obstacle").gameObject));
        Frames(1);
    }
}
