using UnityEngine;

/// <summary>
/// The "please wait" overlay shown while a purchase or restore is pending. Here it only logs the
/// change.
/// </summary>
public static class UIHolding
{
    public static void Open(bool active)
    {
        Debug.Log(active ? "UIHolding: waiting..." : "UIHolding: done");
    }
}
