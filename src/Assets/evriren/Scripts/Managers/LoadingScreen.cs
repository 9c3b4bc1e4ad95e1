/*
 * Stretches the splash image over the full screen, then loads scene index 1 asynchronously.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour {
    public GUITexture splash;

    void Awake()
    {
        splash.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
    }
       
    void Start () {
        Application.LoadLevelAsync(1);
    }
}
