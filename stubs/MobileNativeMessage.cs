// Stand-in for the device's native pop-up: prints its title and message.
using UnityEngine;

public class MobileNativeMessage
{
    public MobileNativeMessage(string title, string message)
    {
        Debug.Log(title + ": " + message);
    }
}
