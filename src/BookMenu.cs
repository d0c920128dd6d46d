/*
 * Builds the monster book from the monster tiles that MapManager reports, and shows or hides it
 * through Open. The GameController2 on the same object supplies the run data that each row
 * measures against. The back button only forwards to onBack, so the caller decides how closing
 * happens. Every Open(true) throws away the old rows and builds fresh ones.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Monster book opened by the holy book: one UIMonsterInfo row per kind of monster on the current
/// floor, with the damage the hero can expect. The back callback closes it.
/// </summary>
public class BookMenu : MonoBehaviour
{
    public GameObject rootGo;
    public GameObject btnBack;
    public UIGrid grid;
    public UIMonsterInfo infoPrefab;

    public EventDelegate.Callback onBack;

    GameController2 g2;
    List<UIMonsterInfo> infos = new List<UIMonsterInfo>();

    void Awake()
    {
        g2 = GetComponent<GameController2>();
        UIEventListener.Get(btnBack).onClick = (go) =>
        {
            if (onBack != null)
            {
                onBack();
            }
        };
    }

    void OnDestroy()
    {
        infos.Clear();
    }

    public void Open(bool open)
    {
        rootGo.SetActive(open);
        if (open)
        {
            UpdateMonsters();
        }
    }

    void UpdateMonsters()
    {
        // Rows from the previous opening are destroyed first, so repeated opens never stack
        // duplicates.
        for (int i = infos.Count - 1; i >= 0; i--)
        {
            Destroy(infos[i].gameObject);
        }
        infos.Clear();

        GlobalManager gMgr = MonoSingleton<GlobalManager>.Instance;
        List<string> keys = new List<string>();
        List<NodeData> all = MapManager.GetAllEntity(Def.Monster);
        for (int i = 0, imax = all.Count; i < imax; i++)
        {
            MonsterProfile mp = null;
            // A tile whose hashId has no monster profile is skipped, and so is a monsterKey
            // already listed, so two tiles of the same monster give one row.
            if (!gMgr.monsterMgr.GetProfile<MonsterProfile>(all[i].hashId, out mp) || keys.Contains(mp.monsterKey))
            {
                continue;
            }
            keys.Add(mp.monsterKey);

            Role monster = MonoSingleton<UserManager>.Instance.GetMonsterInDB(mp.monsterKey);
            if (monster == null)
            {
                Debug.LogWarning("Not Find Monster " + mp.monsterKey);
                continue;
            }
            // The preview uses the map's monster prefab, as MapManager does in classic mode.
            GameObject prefab = gMgr.monsterInMap != null ? gMgr.monsterInMap.GetGO(mp.monsterKey) : null;
            // Without a map prefab for this key, the xiaoguai prefab is used.
            if (prefab == null && GlobalManager.mapMgr.xiaoguai != null)
            {
                prefab = GlobalManager.mapMgr.xiaoguai.prefab;
            }

            UIMonsterInfo info = NGUITools.AddChild(grid.gameObject, infoPrefab.gameObject).GetComponent<UIMonsterInfo>();
            info.name = "info" + mp.monsterKey;
            info.UpdatePanel(monster, g2.data, prefab);
            infos.Add(info);
        }
        grid.repositionNow = true;
    }
}
