/*
 * Mission menu with Main and Achievement tabs. SetState swaps the tab sprites, destroys every row
 * and builds one MissionItem per mission of the chosen type under the grid. The grid orders rows
 * with OnSort. Opening always shows Main: from the other tab it rebuilds the rows, and on Main it
 * only refreshes the existing ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionMenu : UIMenu
{
	public UIGrid grid;
	public UIScrollView sv;
	public MissionItem prefab;
	public GameObject btnMain;
	public GameObject btnAchievement;

	UISprite spMain;
	UISprite spAchievement;

	public MissionType type{ get; private set;}

	public string inactiveSpName = string.Empty;
	public string activeSpName = string.Empty;

	[HideInInspector]
	public List<MissionItem> items = new List<MissionItem>();

	protected override void OnAwake ()
	{
		openState = OpenState.Closed;
		// Starting on Achievement makes the first OnOpen differ from Main, so it takes the
		// SetState path and builds the rows.
		type = MissionType.Achievement;
		grid.onCustomSort = OnSort;
		spMain = btnMain.GetComponent<UISprite>();
		spAchievement = btnAchievement.GetComponent<UISprite>();

		spMain.spriteName = inactiveSpName;
		spAchievement.spriteName = activeSpName;

		// The tab buttons only call SetState, so clicking the tab already shown changes nothing.
		UIEventListener.Get(btnMain).onClick = delegate(GameObject go) {
			SetState(MissionType.Main);
		};

		UIEventListener.Get(btnAchievement).onClick = delegate(GameObject go) {
			SetState(MissionType.Achievement);
		};

		UIEventListener.Get(btnBack).onClick = delegate(GameObject go) {
			OnBack();
		};
	}

	protected override void OnOpen ()
	{
		base.OnOpen ();
		if(type != MissionType.Main)
		{
			SetState(MissionType.Main);
		}
		else
		{
			UpdateMissionItems();
		}
	}

	public void SetState(MissionType t)
	{
		// Choosing the current tab returns early and keeps the existing rows.
		if(type == t)
			return;
		switch(type)
		{
		case MissionType.Main: 
			spMain.spriteName = inactiveSpName;
			break;
		case MissionType.Achievement:
			spAchievement.spriteName = inactiveSpName;
			break;
		}

		type = t;
		switch(type)
		{
		case MissionType.Main:
			spMain.spriteName = activeSpName;
			break;
		case MissionType.Achievement:
			spAchievement.spriteName = activeSpName;
			break;
		}

		MissionItem item = null;
		// Removes from the end so the remaining indices stay valid while the list shrinks.
		for(int i = items.Count - 1; i >= 0; i--)
		{
			item = items[i];
			items.RemoveAt(i);
			Destroy(item.gameObject);
		}
		// Each mission of the chosen type gets a new row bound to it, with its events set up and
		// its panel filled before it is stored.
		List<Mission> ms = MonoSingleton<UserManager>.Instance.GetMissionList(type);
		for (int i = 0, imax = ms.Count; i < imax; i++)
		{
			item = grid.gameObject.AddChild(prefab.gameObject).GetComponent<MissionItem>();
			item.refMission = ms[i];
			item.SetUpEvents();
			item.UpdatePanel();
			items.Add(item);
		}
		// Asks the grid to lay out again and resets the scroll view to its start position so the
		// new rows are shown from the beginning.
		grid.repositionNow = true;
		sv.ResetPosition();
	}

	/// <summary>
	/// Orders rows Finished first, then UnLocked, then Locked, then Awarded, and puts rows without
	/// a MissionItem last. For example, Locked against Finished returns 1, which puts the Finished
	/// row ahead. Equal states, or a state outside these four, return 0.
	/// </summary>
	int OnSort(Transform t1, Transform t2)
	{
		MissionItem item1 = t1.GetComponent<MissionItem>();
		MissionItem item2 = t2.GetComponent<MissionItem>();
		
		if (item1 == null) 
		{
			if(item2 != null) return 1;
			return 0;
		}
		if (item2 == null) return -1;

		int stateA = item1.refMission.state;
		int stateB = item2.refMission.state;

		int ans = 0;

		switch(stateA)
		{
		case Mission.Locked:
			if(stateB == Mission.Locked)
			{
				ans = 0;
			}
			else if(stateB == Mission.UnLocked || stateB == Mission.Finished)
			{
				ans = 1;
			}
			else
			{
				ans = -1;
			}
			break;
		case Mission.UnLocked:
			if(stateB == Mission.UnLocked)
			{
				ans = 0;
			}
			else if(stateB == Mission.Finished)
			{
				ans = 1;
			}
			else
			{
				ans = -1;
			}
			break;
		case Mission.Finished:
			if(stateB == Mission.Finished)
			{
				ans = 0;
			}
			else
			{
				ans = -1;
			}
			break;
		case Mission.Awarded:
			if(stateB == Mission.Awarded)
			{
				ans = 0;
			}
			else
			{
				ans = 1;
			}
			break;
		}

		return ans;
	}

	/// <summary>
	/// Refreshes the existing rows in place without rebuilding them, then asks the grid to lay out
	/// again.
	/// </summary>
	public void UpdateMissionItems()
	{
		for(int i = 0, imax = items.Count; i < imax; i++)
		{
			items[i].UpdatePanel();
		}
		grid.repositionNow = true;
	}
}
