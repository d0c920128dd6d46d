/// <summary>
/// How a role shows one skill in a room battle (an element of RoleAnimInRoom.all): whether it
/// walks up to the target first, and the Spine animation it plays.
/// </summary>
[System.Serializable]
public class SkillAnim
{
    public bool moveForward;
    public string animName = string.Empty;
}
