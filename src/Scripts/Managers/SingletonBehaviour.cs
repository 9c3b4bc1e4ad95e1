/*
 * Gives each subclass a static instance: _instance when it is not null, otherwise a scene search
 * on every read.
 */
using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;

    public static T instance
    {
        get
        {
            return _instance != null ? _instance : FindObjectOfType<T>();
        }
    }
}
