// Stand-in for NGUI HUD Text's HUDText (floating text above a target, not available here): Add prints
// the text as one line instead of drawing it.
using UnityEngine;

public class HUDText : MonoBehaviour
{
	public void Add(object text, Color color, float stayDuration)
	{
		System.Console.WriteLine("[hud] " + text);
	}
}
