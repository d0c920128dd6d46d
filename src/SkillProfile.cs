using UnityEngine;

/// <summary>
/// A skill's numbers. A damage skill (buff None) hits attackTurns times; each hit does the plain
/// attack's damage (attack - defence, at least 1) plus damagePerLevel for each skill level. A buff
/// skill adds atkPerLevel and defPerLevel per level to its target for affectTurns player turns;
/// the skill (and any Clone made afterwards) remembers the target and what was added, and
/// RemoveBuffAffect takes exactly that away.
/// </summary>
[System.Serializable]
public class SkillProfile
{
    public int level = 1;
    public int attackTurns = 1;
    public int affectTurns;
    public SkillBuff buff = SkillBuff.None;

    public int damagePerLevel;
    public int atkPerLevel;
    public int defPerLevel;

    [System.NonSerialized]
    private RoleProfile buffTarget;
    [System.NonSerialized]
    private int addedAtk;
    [System.NonSerialized]
    private int addedDef;

    public SkillProfile Clone()
    {
        return (SkillProfile)MemberwiseClone();
    }

    /// <summary>
    /// Damage of one hit. With attack 30 against defence 10 and damagePerLevel 5 at level 2:
    /// 20 + 10 = 30.
    /// </summary>
    public int GetDamageInPerATKTurns(RoleProfile from, RoleProfile to, int skillLevel)
    {
        int damage = from.damage - to.defence;
        if (damage < 1)
        {
            damage = 1;
        }
        return damage + damagePerLevel * skillLevel;
    }

    /// <summary>
    /// Damage of the whole skill: one hit times attackTurns (at least one hit).
    /// </summary>
    public int GetDamage(RoleProfile from, RoleProfile to, int skillLevel)
    {
        return GetDamageInPerATKTurns(from, to, skillLevel) * Mathf.Max(1, attackTurns);
    }

    public void AddBuffAffect(RoleProfile target, int skillLevel)
    {
        buffTarget = target;
        addedAtk = atkPerLevel * skillLevel;
        addedDef = defPerLevel * skillLevel;
        target.damage += addedAtk;
        target.defence += addedDef;
    }

    /// <summary>
    /// Takes away what AddBuffAffect added, once.
    /// </summary>
    public void RemoveBuffAffect()
    {
        if (buffTarget == null)
        {
            return;
        }
        buffTarget.damage -= addedAtk;
        buffTarget.defence -= addedDef;
        buffTarget = null;
        addedAtk = 0;
        addedDef = 0;
    }
}
