// Stand-in for the Unity engine's services and built-in components that the scripts use:
// Time, Screen, Input, Application, Camera, Rigidbody, audio, GUITexture, Debug, PlayerPrefs, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Engine services kept as plain static state that the host sets. In Unity, Time and Screen
    /// values are read-only and come from the engine; here they are writable fields, and the screen
    /// stays 1280×720.
    /// </summary>
    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum KeyCode { Escape }

    // the host sets the input: a key down for the next frame, an axis until changed
    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float value) ? value : 0f; }
        public static void SetKeyDown(KeyCode key) { down.Add(key); }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
    }

    public static class Application
    {
        /// <summary>
        /// Only raises the flag that the host loop checks, whereas Unity closes the player.
        /// </summary>
        public static void Quit() { PlayerLoop.quit = true; }
        public static void LoadLevel(int index) { PlayerLoop.sceneToLoad = index; }
        public static void LoadLevelAsync(int index) { PlayerLoop.sceneToLoad = index; }
    }

    public static class Resources
    {
        /// <summary>
        /// Does nothing here, whereas Unity unloads assets and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;

        /// <summary>
        /// Moves the transform at once, whereas Unity applies MovePosition at the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
    }

    public class Collision
    {
        public GameObject gameObject;

        public Collision(GameObject other) { gameObject = other; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute, loop, playOnAwake = true;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop is called, whereas in Unity it turns false when a
        /// non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class GUITexture : Behaviour
    {
        public Rect pixelInset;
    }

    // kept in a plain text file, one key and value a line, so a second start sees the first one's
    public static class PlayerPrefs
    {
        const string path = "PlayerPrefs.txt";

        static Dictionary<string, string> Load()
        {
            return File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        static void Set(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            File.WriteAllLines(path, prefs.Select(p => p.Key + "\t" + p.Value));
        }

        public static bool HasKey(string key) { return Load().ContainsKey(key); }
        public static void DeleteAll() { File.Delete(path); }
        public static string GetString(string key, string defaultValue = "") { return Load().TryGetValue(key, out string v) ? v : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return int.Parse(GetString(key, defaultValue.ToString())); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class HideInInspector : Attribute { }

    public class ExecuteInEditMode : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
