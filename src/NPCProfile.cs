/// <summary>
/// An NPC on the map. With a Dialog trigger it plays storyDialogId, or normalDialogId once the
/// story's mission is done.
/// </summary>
public class NPCProfile : Profile
{
    public NPCTriggerType tiggerType;

    public int storyDialogId;

    public int normalDialogId;
}
