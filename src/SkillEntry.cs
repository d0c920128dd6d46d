/// <summary>
/// One skill of a Role (an element of Role.allSkills).
/// </summary>
[System.Serializable]
public class SkillEntry
{
    public SkillProfile profile = new SkillProfile();
}
