/// <summary>
/// A monster's death changing another tile of the current floor: puts (typeId, hashId) on the tile
/// (x, y), e.g. typeId 0 to open a door.
/// </summary>
[System.Serializable]
public class DeadEvent1
{
    public int x;
    public int y;
    public int typeId;
    public int hashId;

    public void Excute()
    {
        NodeData nd = MapData.current.nodeDatas[x, y];
        nd.typeId = typeId;
        nd.hashId = hashId;
    }
}
