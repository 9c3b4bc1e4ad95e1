// Stand-in for the NGUI plug-in: the widgets and helpers that GUIController reads and sets.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;

    public float pixelSizeAdjustment { get { return (float)manualHeight / Screen.height; } }
}

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UISprite : MonoBehaviour
{
    public float fillAmount = 1f;
}

public class UICamera : MonoBehaviour
{
    // the object the player touched last; the host sets it
    public static GameObject selectedObject;
}

public static class RealTime
{
    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
