/// <summary>
/// None marks a damage skill; Strengthen a self-buff that raises attack and defence for a few turns.
/// </summary>
public enum SkillBuff
{
    None = 0,
    Strengthen = 1
}
