// Stand-in for NGUI (a Unity UI library not available here): NGUITools, the child, layer and sound helpers.
using UnityEngine;

public static class NGUITools
{
	static float mSoundVolume = 1f;

	/// <summary>Volume of the sounds PlaySound plays; 0 silences them.</summary>
	public static float soundVolume { get { return mSoundVolume; } set { mSoundVolume = value; } }

	/// <summary>
	/// Clones prefab under parent with a default local transform and parent's layer on the whole
	/// clone; returns the clone.
	/// </summary>
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			SetLayer(go, parent.layer);
		}
		return go;
	}

	/// <summary>Puts go and everything under it on layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
			SetLayer(t.GetChild(i).gameObject, layer);
	}

	/// <summary>Prints the clip's name, unless the volume is 0.</summary>
	public static void PlaySound(AudioClip clip)
	{
		if (clip != null && mSoundVolume > 0f)
			System.Console.WriteLine("[sound] " + clip.name);
	}
}
