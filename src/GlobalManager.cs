/*
 * Acts as the scene-wide hub: static fields share the map, mover and player references and the
 * sound flags, while instance fields hold the profile managers, role prefabs, map list, dialogs
 * and effect clips. Awake loads the sound settings from PlayerPrefs, hashes the item, monster and
 * event profiles and picks a default language. The Enable methods write the sound flags back to
 * PlayerPrefs so they persist, and PlayFxSound checks its flag before looking a clip up by name.
 * SetMapPart has to choose an index before GetMapPart can be read.
 */
using UnityEngine;

using System.Collections.Generic;

public enum InputMode
{
    OpenMode,//开放型
    ControlMode//操控型
}

[System.Serializable]
public class MapPart
{
    public int startX;
    public int startY;
    /// <summary>
    /// active true:真实路径 
    /// active false:虚拟路径
    /// </summary>
    public bool activeCould;
    public string fileName = string.Empty;
    public string bossName = string.Empty;

    public Color bgColor = Color.black;
}

public class GlobalManager : MonoSingleton<GlobalManager>
{
    public static LoadToPlay loadToPlay;

    public static MoveController mover;

    public static MapManager mapMgr;

    public static RoleAnimInMap playerAnim;

    public static GameObject roleInMapGo;

    public static bool playBgm = true;

    public static bool playFxSound = true;

    /// <summary>
    /// -1 means no map part is chosen; GetMapPart indexes the list directly, so it throws until
    /// SetMapPart sets a valid index.
    /// </summary>
    public static int mapIndex = -1;

    public MoreAppHandler moreAppHandler;
    [HideInInspector]
    public ProfileManager doorMgr;
    public ProfileManager itemMgr;
    public ProfileManager monsterMgr;
    public ProfileManager eventMgr;
    [HideInInspector]
    public ProfileManager npcMgr;
    [HideInInspector]
    public ProfileManager dengzhuMgr;

    public RolePrefabs rolePrefabsInRoom;
    [HideInInspector]
    public RolePrefabs bossInMap;
    [HideInInspector]
    public RolePrefabs monsterInMap;
    [HideInInspector]
    public RolePrefabs monsterInRoom;
    [HideInInspector]
    public AStar.AStarManager astarMgr;

    public List<MapPart> mapInfoList = new List<MapPart>();
    /// <summary>
    /// Filled only through AddDialogItems, which replaces the whole list.
    /// </summary>
    private List<DialogItem> allDialogs = new List<DialogItem>();
    public List<AudioClip> fxClips = new List<AudioClip>();

    public void OpenHoldOnUI(bool active)
    {
        UIHolding.Open(active);
    }

    public void PlayFxSound(string sName)
    {
        if (!playFxSound)
        {
            return;
        }
        var ac = GetFxSound(sName);
        if (ac != null)
        {
            NGUITools.PlaySound(ac);
        }
        else
        {
            Debug.LogWarning(string.Format("Not Find fxSound's Name [{0}]", sName));
        }
    }

    public void ResetMapPart()
    {
        mapIndex = -1;
    }

    public MapPart GetMapPart()
    {
        return mapInfoList[mapIndex];
    }

    public MapPart SetMapPart(int index)
    {
        mapIndex = index;
        return mapInfoList[mapIndex];
    }

		public GameObject GetRolePrefabInRoom(string key)
    {
        return rolePrefabsInRoom.GetGO(key);
    }

    public GameObject AddRoleInRoom(GameObject parent, int index)
    {
        return NGUITools.AddChild(parent, GetRolePrefabInRoom(MonoSingleton<UserManager>.Instance.GetRoleKey(index)));
    }

    public DialogItem GetDialog(int id)
    {
        DialogItem di = null;
        for (int i = 0, imax = allDialogs.Count; i < imax; i++)
        {
            di = allDialogs[i];
            if (di.id == id)
            {
                return di;
            }
        }
        return null;
    }

    public AudioClip GetFxSound(string soundName)
    {
        AudioClip ac = null;
        for (int i = 0, imax = fxClips.Count; i < imax; i++)
        {
            ac = fxClips[i];
            // Returns the first clip with a matching name, so a duplicate name hides any later
            // clip with the same name.
            if (ac.name == soundName)
            {
                return ac;
            }
        }
        return null;
    }

    public void AddDialogItems(GameObject go)
    {
        // Cleared first, so GetDialog can only find dialogs under the object passed most recently.
        RemoveDialogItems();
        allDialogs.AddRange(go.GetComponentsInChildren<DialogItem>());
    }
    public void RemoveDialogItems()
    {
        allDialogs.Clear();
    }

    public void EnableBGM(bool active)
    {
        playBgm = active;
        PlayerPrefs.SetInt("playBgm", active ? 1 : 0);
        // Only the AudioSource on an object tagged BGM is toggled; if there is none, only the flag
        // and the saved setting change.
        var bgmGo = GameObject.FindWithTag("BGM");
        if (bgmGo != null)
        {
            var au = bgmGo.GetComponent<AudioSource>();
            if (au != null)
            {
                au.enabled = active;
            }
        }
    }

    public void EnableFxSound(bool active)
    {
        playFxSound = active;
        PlayerPrefs.SetInt("playFxSound", active ? 1 : 0);
        // Effect volume follows the flag, and Awake applies the same mapping from the saved value.
        NGUITools.soundVolume = active ? 1 : 0;
    }

	private void Awake() 
	{
        Register();

        var pgh = PlayGameHandler.GetInstance;

		pgh.Init();

        itemMgr.HashProfiles();
        monsterMgr.HashProfiles();
        eventMgr.HashProfiles();

        astarMgr = GetComponent<AStar.AStarManager>();

        // A missing key defaults to 1, so both sounds start enabled on first launch.
        playBgm = PlayerPrefs.GetInt("playBgm", 1) > 0;
        playFxSound = PlayerPrefs.GetInt("playFxSound", 1) > 0;
        NGUITools.soundVolume = playFxSound ? 1 : 0;

        // Chosen only when no language has been saved; a Chinese system language gives Chinese and
        // any other gives English.
        if (!PlayerPrefs.HasKey("Language"))
        {
            Localization.language = Application.systemLanguage == SystemLanguage.Chinese ? "Chinese" : "English";
        }
	}
}
