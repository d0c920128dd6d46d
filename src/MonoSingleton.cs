using UnityEngine;

/// <summary>
/// Base of the one-per-scene managers. Instance is null until a subclass calls Register (first
/// thing in its Awake), and reads null again once that object has been destroyed. Register does
/// not keep the object across scenes; the host marks the kept managers itself.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // Compared as an engine object, so a destroyed instance counts as missing.
            Object o = instance;
            if (o == null)
            {
                return null;
            }
            return instance;
        }
    }

    protected void Register()
    {
        instance = this as T;
    }
}
