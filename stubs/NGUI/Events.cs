// Stand-in for NGUI (a Unity UI library not available here): the click listener and the callback type.
using UnityEngine;

/// <summary>Turns the OnClick message the host sends to an object into a call of onClick.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	/// <summary>The object's listener, added when it has none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

/// <summary>Holds the plain callback type used across the game.</summary>
public class EventDelegate
{
	public delegate void Callback();
}
