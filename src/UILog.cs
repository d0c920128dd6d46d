using UnityEngine;

/// <summary>
/// Kind of message UILog shows.
/// </summary>
public enum LogTp
{
    Normal,
    Error
}

/// <summary>
/// Shows a message to the player; here it is printed to the log (errors as errors).
/// </summary>
public static class UILog
{
    public static void Show(string text, LogTp type)
    {
        if (type == LogTp.Error)
        {
            Debug.LogError(text);
        }
        else
        {
            Debug.Log(text);
        }
    }
}
