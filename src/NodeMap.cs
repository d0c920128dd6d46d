using System;

namespace AStar
{
    /// <summary>
    /// The pathfinding grid: one Node per cell, Get(x, y) gives null outside it.
    /// </summary>
    public class NodeMap
    {
        private Node[,] nodes;

        public NodeMap(int xCount, int yCount)
        {
            nodes = new Node[xCount, yCount];
            for (int x = 0; x < xCount; x++)
            {
                for (int y = 0; y < yCount; y++)
                {
                    Node n = new Node();
                    n.x = x;
                    n.y = y;
                    nodes[x, y] = n;
                }
            }
        }

        public Node Get(int x, int y)
        {
            if (x < 0 || y < 0 || x >= nodes.GetLength(0) || y >= nodes.GetLength(1))
            {
                return null;
            }
            return nodes[x, y];
        }

        /// <summary>
        /// Calls setup once per node; a false result blocks the node. A true result changes
        /// nothing, so a node the callback blocked directly stays blocked.
        /// </summary>
        public void Handle(Func<Node, bool> setup)
        {
            foreach (Node n in nodes)
            {
                if (!setup(n))
                {
                    n.walkable = false;
                }
            }
        }
    }
}
