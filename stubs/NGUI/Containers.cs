// Stand-in for NGUI (a Unity UI library not available here): the UI root, grids, tables and scroll views.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Marks the top of a UI hierarchy.</summary>
public class UIRoot : MonoBehaviour
{
}

/// <summary>Lays its active children out in a column, sorted with onCustomSort or else by name.</summary>
public class UIGrid : MonoBehaviour
{
	internal const float RowHeight = 100f;

	public System.Comparison<Transform> onCustomSort;

	bool mReposition;

	/// <summary>Setting true lays the children out in the next Update.</summary>
	public bool repositionNow { set { if (value) mReposition = true; } }

	void Update()
	{
		if (!mReposition) return;
		mReposition = false;
		List<Transform> list = ActiveChildren(transform);
		if (onCustomSort != null) list.Sort(onCustomSort);
		else list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		LayOut(list);
	}

	internal static List<Transform> ActiveChildren(Transform t)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if (c.gameObject.activeInHierarchy) list.Add(c);
		}
		return list;
	}

	internal static void LayOut(List<Transform> list)
	{
		for (int i = 0; i < list.Count; i++)
			list[i].localPosition = new Vector3(0f, -i * RowHeight, list[i].localPosition.z);
	}
}

/// <summary>Lays its active children out in a column, in child order.</summary>
public class UITable : MonoBehaviour
{
	bool mReposition;

	/// <summary>Setting true lays the children out in the next Update.</summary>
	public bool repositionNow { set { if (value) mReposition = true; } }

	void Update()
	{
		if (!mReposition) return;
		mReposition = false;
		UIGrid.LayOut(UIGrid.ActiveChildren(transform));
	}
}

/// <summary>A scrollable area. Nothing scrolls here; ResetPosition puts it back where it started.</summary>
public class UIScrollView : MonoBehaviour
{
	bool mHasStart;
	Vector3 mStart;

	void Awake()
	{
		Remember();
	}

	void Remember()
	{
		if (mHasStart) return;
		mHasStart = true;
		mStart = transform.localPosition;
	}

	public void ResetPosition()
	{
		Remember();
		transform.localPosition = mStart;
	}
}
