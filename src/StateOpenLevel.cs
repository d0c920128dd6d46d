/// <summary>
/// Indices into UserProfile.lockingStates that a purchase unlocks (the two paid roles).
/// </summary>
public enum StateOpenLevel
{
    BOSS = 1,
    StarUp = 2
}
