namespace AStar
{
    /// <summary>
    /// One grid cell for pathfinding. penalty adds to the cost of entering the cell; an unwalkable
    /// cell is never entered.
    /// </summary>
    public class Node
    {
        public int x;
        public int y;
        public int penalty;
        public bool walkable = true;
    }
}
