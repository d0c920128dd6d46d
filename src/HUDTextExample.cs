using UnityEngine;

/// <summary>
/// Floating text: forwards to the HUDText component beside it (or the one set in hudText).
/// </summary>
public class HUDTextExample : MonoBehaviour
{
    public HUDText hudText;
    public float stayDuration = 1f;

    public void Add(string text, Color color)
    {
        if (hudText == null)
        {
            hudText = GetComponent<HUDText>();
        }
        if (hudText != null)
        {
            hudText.Add(text, color, stayDuration);
        }
    }
}
