using UnityEngine;

/// <summary>
/// Base of the map entities (items, doors, monsters, NPCs, events): hashId identifies the profile
/// in its ProfileManager, prefab is the object spawned on the tile. Encounter answers whether the
/// hero may go on; the base versions let him.
/// </summary>
public class Profile : MonoBehaviour
{
    public int hashId;

    public GameObject prefab;

    /// <summary>
    /// The hero has stepped onto stayIn.
    /// </summary>
    public virtual bool Encounter(NodeData stayIn)
    {
        return true;
    }

    /// <summary>
    /// The hero on stayIn wants to step onto wantTo.
    /// </summary>
    public virtual bool Encounter(NodeData stayIn, NodeData wantTo)
    {
        return true;
    }
}
