using System.Collections.Generic;

/// <summary>
/// A stat block. In the save it is a hero's current state; in a Role's profileList it is a level's
/// base row (experience = exp needed for the next level) or, for monsters, the only row
/// (experience and buy = the exp and gold rewards). red and blue count gems (+3 atk / +3 def each);
/// head, weapon and cuirass are the equipped items (null or empty when none); skillList holds the
/// skill levels, at the index of Role.allSkills.
/// </summary>
[System.Serializable]
public class RoleProfile
{
    public int health;
    public int damage;
    public int defence;
    public int level = 1;
    public int experience;
    public int buy;

    public int red;
    public int blue;

    public StringPairInt head;
    public StringPairInt weapon;
    public StringPairInt cuirass;

    public List<StringPairInt> skillList = new List<StringPairInt>();

    /// <summary>
    /// A copy whose numbers can change without touching this one; the equipment and skill
    /// entries are shared.
    /// </summary>
    public RoleProfile Clone()
    {
        return (RoleProfile)MemberwiseClone();
    }
}
