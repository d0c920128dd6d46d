using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The database entry of a hero or monster, collected by its RoleManager. key is the id (hero keys,
/// monsterKey), nameKey the shown name. profileList holds the base stats by level (index level-1;
/// monsters have one row). allSkills, the hero's RoleProfile.skillList, RoleAnimInRoom.all and the
/// battle buttons share one index; a boss uses autoSkills[0].val as its skill interval in turns.
/// </summary>
public class Role : MonoBehaviour
{
    public string key = string.Empty;

    public string nameKey = string.Empty;

    public List<RoleProfile> profileList = new List<RoleProfile>();

    public List<SkillEntry> allSkills = new List<SkillEntry>();

    public List<StringPairInt> autoSkills = new List<StringPairInt>();
}
