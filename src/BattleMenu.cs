using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The room-battle HUD: health and power bars, the skill buttons (index = skill index of the
/// current role), the labels, and the power buttons spawned for each player turn.
/// </summary>
public class BattleMenu : MonoBehaviour
{
    public GameObject rootGo;
    public UIHealthBar healthBar;
    public UIPowerBar powerBar;

    /// <summary>
    /// The skill button slots; UpdateSkills shows one per skill of the current role.
    /// </summary>
    public List<UISkillButton> btns = new List<UISkillButton>();
    /// <summary>
    /// A skill button's inactive sprite is its skill key plus this.
    /// </summary>
    public string inactiveSuffix = "_gray";

    public UILabel labRoleLv;
    public UILabel labFloor;
    public UILabel labMonsterName;
    public UISprite spMonsterIcon;

    /// <summary>
    /// One PowerButton is spawned from each entry every player turn.
    /// </summary>
    public List<GameObject> powerBtnPrefabs = new List<GameObject>();
    public PowerButtonArea area;

    /// <summary>
    /// Called after every GenerateBtns; kept for the whole battle.
    /// </summary>
    public EventDelegate.Callback onGenerate;

    /// <summary>
    /// Slot i shows skill i; slots beyond the role's skills are hidden.
    /// </summary>
    public void UpdateSkills()
    {
        UserManager userMgr = MonoSingleton<UserManager>.Instance;
        Role role = userMgr.GetRoleInDB();
        List<StringPairInt> skillList = userMgr.GetRoleProfile().skillList;
        int count = 0;
        if (role != null && skillList != null)
        {
            count = System.Math.Min(role.allSkills.Count, skillList.Count);
        }

        UISkillButton btn = null;
        for (int i = 0, imax = btns.Count; i < imax; i++)
        {
            btn = btns[i];
            btn.bMenu = this;
            btn.gameObject.SetActive(i < count);
            if (i < count)
            {
                btn.activeName = skillList[i].key;
                btn.inactiveName = skillList[i].key + inactiveSuffix;
            }
        }
    }

    public void UpdateSkillBtnIcon()
    {
        for (int i = 0, imax = btns.Count; i < imax; i++)
        {
            if (btns[i].gameObject.activeSelf)
            {
                btns[i].UpdatePanel();
            }
        }
    }

    public void UpdateRoleLvLabel()
    {
        SetText(labRoleLv, "Lv" + MonoSingleton<UserManager>.Instance.GetLv());
    }

    public void UpdateFloorLabel()
    {
        if (MapData.current != null)
        {
            SetText(labFloor, "F" + MapData.current.key);
        }
    }

    public void UpdateMonsterName(string text)
    {
        SetText(labMonsterName, text);
    }

    public void UpdateMonsterIcon(Role monster)
    {
        if (spMonsterIcon != null && monster != null)
        {
            spMonsterIcon.spriteName = monster.key;
        }
    }

    /// <summary>
    /// Spawns this turn's power buttons under the HUD root at random points inside the area's
    /// radius, then calls onGenerate.
    /// </summary>
    public void GenerateBtns()
    {
        GameObject parent = HUDRoot.go != null ? HUDRoot.go : rootGo;
        Vector3 center = area != null ? area.transform.position : parent.transform.position;
        float radius = area != null ? area.radius * area.transform.lossyScale.x : 0f;

        for (int i = 0, imax = powerBtnPrefabs.Count; i < imax; i++)
        {
            GameObject go = NGUITools.AddChild(parent, powerBtnPrefabs[i]);
            go.name = "PowerButton[" + i + "]";
            float angle = Random.Range(0f, 2f * (float)System.Math.PI);
            float dist = Random.Range(0f, radius);
            go.transform.position = center + new Vector3((float)System.Math.Cos(angle) * dist, (float)System.Math.Sin(angle) * dist, 0f);
        }

        if (onGenerate != null)
        {
            onGenerate();
        }
    }

    static void SetText(UILabel label, string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }
}
