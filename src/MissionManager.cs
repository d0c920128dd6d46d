/*
 * Keeps main, daily and achievement mission lists. The main and achievement lists are saved as
 * lists of MissionInfo in files named after each list. Loading copies saved entries onto missions
 * by position. When no file loads, the current states are written out as the first save.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionManager : MonoBehaviour
{
	public List<Mission> mainMissions = new List<Mission>();
	public List<Mission> dailyMissions = new List<Mission>();
	public List<Mission> achievementMissions = new List<Mission>();

	void Awake()
	{
		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
	}

	public List<Mission> GetMissionList(MissionType type)
	{
		List<Mission> ans = null;
		switch(type)
		{
		case MissionType.Main: 
			ans = mainMissions;
			break;
		// Daily returns null, so callers need to handle a null list for that type.
		case MissionType.Daily:
			break;
		case MissionType.Achievement:
			ans = achievementMissions;
			break;
		}
		return ans;
	}


	public void LoadData()
	{
		LoadData("main", mainMissions);
		LoadData("achievement", achievementMissions);
	}

	public void SaveData()
	{
		SaveData("main", mainMissions);
		SaveData("achievement", achievementMissions);
	}

	public static void LoadData(string fileName, List<Mission> missionList)
	{
		List<MissionInfo> ls = null;
		string path = Aho.GetPlatformPath2() + "Save/Mission/" + fileName + ".unity3d"; 
		if(SaveOrLoad.Load(path, false, ref ls))
		{
			LoadData(ls, missionList);
		}
		else
		{
			// New fresh data init.
			SaveData(fileName, missionList);
		}
	}

	/// <summary>
	/// Entry i goes to mission i. The save must hold no more entries than the list has missions.
	/// Missions past the saved count keep their current info.
	/// </summary>
	public static void LoadData(List<MissionInfo> infoList, List<Mission> missionList)
	{
		for (int i = 0, imax = infoList.Count; i < imax; i++)
		{
			missionList[i].info = infoList[i];
		}
	}

	/// <summary>
	/// Collects the info objects of the missions in list order, which is the order LoadData uses to
	/// match them back up.
	/// </summary>
	public static List<MissionInfo> GetData(List<Mission> missionList)
	{
		List<MissionInfo> ans = new List<MissionInfo>();
		for(int i = 0, imax = missionList.Count; i < imax; i++)
		{
			ans.Add(missionList[i].info);
		}
		return ans;
	}

	public static void SaveData(string fileName, List<Mission> missionList)
	{
		string path = Aho.GetPlatformPath2() + "Save/Mission/" + fileName + ".unity3d"; 
		SaveOrLoad.Save(path, GetData (missionList));
	}
}
