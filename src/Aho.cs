using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Small static helpers: the writable data folder, an MD5 fingerprint, and a delayed call.
/// </summary>
public static class Aho
{
    /// <summary>
    /// The writable data folder, ending in "/" so callers can append "Save/...".
    /// </summary>
    public static string GetPlatformPath(MonoBehaviour owner)
    {
        return GetPlatformPath2();
    }

    /// <summary>
    /// Same folder as GetPlatformPath, for static code.
    /// </summary>
    public static string GetPlatformPath2()
    {
        return Application.persistentDataPath + "/";
    }

    /// <summary>
    /// Lowercase hex MD5 of the UTF-8 text.
    /// </summary>
    public static string CreateMD5Hash(string input)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input ?? string.Empty));
        StringBuilder sb = new StringBuilder(hash.Length * 2);
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Calls callback once after seconds. It runs as a coroutine on host, so host's
    /// StopAllCoroutines cancels it, and it ends with host's object.
    /// </summary>
    public static void YieldSeconds(MonoBehaviour host, float seconds, EventDelegate.Callback callback)
    {
        host.StartCoroutine(Wait(seconds, callback));
    }

    private static IEnumerator Wait(float seconds, EventDelegate.Callback callback)
    {
        yield return new WaitForSeconds(seconds);
        if (callback != null)
        {
            callback();
        }
    }
}
