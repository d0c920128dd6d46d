/// <summary>
/// A monster's death drop: puts (typeId, hashId) on the dead monster's own tile of the current
/// floor, e.g. an item.
/// </summary>
[System.Serializable]
public class DeadEvent0
{
    public int typeId;
    public int hashId;

    public void Excute(int x, int y)
    {
        NodeData nd = MapData.current.nodeDatas[x, y];
        nd.typeId = typeId;
        nd.hashId = hashId;
    }
}
