using UnityEngine;

/// <summary>
/// The prompt before a fight: the monster's name, picture and stats, with fight (accept) and
/// cancel buttons.
/// </summary>
public class BattleTip : GenericTip
{
    public UISprite spMonster;

    /// <summary>
    /// content is the monster's stat text; monsterKey names the monster (title and sprite).
    /// </summary>
    public void SetType(string content, string monsterKey)
    {
        string title = monsterKey;
        if (MonoSingleton<UserManager>.Instance != null && MonoSingleton<UserManager>.Instance.monsterMgr != null)
        {
            Role role = MonoSingleton<UserManager>.Instance.GetMonsterInDB(monsterKey);
            if (role != null && !string.IsNullOrEmpty(role.nameKey))
            {
                title = Localization.Get(role.nameKey);
            }
        }
        SetType(title, content, TipType.CancelOrAccept);
        if (spMonster != null)
        {
            spMonster.spriteName = monsterKey;
        }
    }
}
