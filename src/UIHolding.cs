using UnityEngine;

/// <summary>
/// The "please wait" overlay shown while a purchase or restore is pending. Here it only keeps
/// whether it is open and logs the change.
/// </summary>
public static class UIHolding
{
    private static bool opened;

    public static void Open(bool active)
    {
        opened = active;
        Debug.Log(opened ? "UIHolding: waiting..." : "UIHolding: done");
    }
}
