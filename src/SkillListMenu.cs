using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The skill list that slides in beside RoleMenu (on RoleMenu's object). It lists the skills of the
/// role RoleMenu previews.
/// </summary>
public class SkillListMenu : MonoBehaviour
{
    public GameObject pnlGo;
    public UIScrollView sv;
    public UILabel labSkills;

    /// <summary>
    /// Slide time; RoleMenu moves its own root over the same time.
    /// </summary>
    public float duration = 0.3f;
    /// <summary>
    /// Local positions of pnlGo when shown and when hidden.
    /// </summary>
    public Vector3 showPos;
    public Vector3 hidePos;

    [HideInInspector]
    public bool showed;

    public EventDelegate.Callback onMoveEnd;

    /// <summary>
    /// Slides the panel in or out, then calls onMoveEnd.
    /// </summary>
    public void MoveTo(bool show)
    {
        showed = show;
        pnlGo.SetActive(true);
        TweenPosition.Begin(pnlGo, duration, show ? showPos : hidePos).SetOnFinished(() =>
        {
            if (!showed)
            {
                pnlGo.SetActive(false);
            }
            if (onMoveEnd != null)
            {
                onMoveEnd();
            }
        }, true);
    }

    /// <summary>
    /// One line per skill of the previewed role: its name and level.
    /// </summary>
    public void UpdateSkillList()
    {
        RoleMenu roleMenu = GetComponent<RoleMenu>();
        int index = roleMenu != null ? roleMenu.previewIndex : MonoSingleton<UserManager>.Instance.GetCurrentRole();
        List<StringPairInt> skillList = MonoSingleton<UserManager>.Instance.GetRoleProfile(index).skillList;

        string text = string.Empty;
        for (int i = 0, imax = skillList.Count; i < imax; i++)
        {
            if (i > 0)
            {
                text += "\n";
            }
            text += Localization.Get(skillList[i].key) + " Lv" + skillList[i].val;
        }
        labSkills.text = text;
        if (sv != null)
        {
            sv.ResetPosition();
        }
    }

    public void Pause()
    {
        PauseHelper.Pause(pnlGo);
    }

    public void Resume()
    {
        PauseHelper.Resmue(pnlGo);
    }
}
