using System.Collections.Generic;

/// <summary>
/// A monster on the map. monsterKey names its Role (stats) in UserManager.monsterMgr and its
/// prefabs. A live monster always blocks the step: the caller then starts its dialog or battle.
/// The dead events run in classic mode after the monster's tile has been cleared.
/// </summary>
public class MonsterProfile : Profile
{
    public string monsterKey = string.Empty;

    public bool isBoss;

    public int normalDialogId;

    public MonsterStoryDialogs battleDialogs = new MonsterStoryDialogs();

    public List<DeadEvent0> deadEvent0 = new List<DeadEvent0>();

    public List<DeadEvent1> deadEvent1 = new List<DeadEvent1>();

    public override bool Encounter(NodeData stayIn, NodeData wantTo)
    {
        return false;
    }
}
