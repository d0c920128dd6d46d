/*
 * Moves a GameObject, with its children, onto UIBehaviour's paused or resume layer.
 */
using UnityEngine;

public static class PauseHelper
{
    public static void Pause(this GameObject go)
    {
        NGUITools.SetLayer(go, UIBehaviour.PausedLayer);
    }

    public static void Resmue(this GameObject go)
    {
        NGUITools.SetLayer(go, UIBehaviour.ResumeLayer);
    }
}
