// Stand-in for NGUI HUD Text's example root (the object floating texts are parented to, not available
// here): remembers its own object in the static go.
using UnityEngine;

public class HUDRoot : MonoBehaviour
{
	public static GameObject go;

	void Awake()
	{
		go = gameObject;
	}
}
