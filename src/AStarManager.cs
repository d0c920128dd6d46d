using System.Collections.Generic;
using UnityEngine;

namespace AStar
{
    /// <summary>
    /// Holds the floor's pathfinding grid and finds 4-neighbour paths on it. A step costs 1 plus the
    /// penalty of the cell entered. rayCamera and rayLayer (a layer mask) are what the mover's
    /// raycast uses to find the tile under the hero.
    /// </summary>
    public class AStarManager : MonoBehaviour
    {
        public NodeMap map;

        public Camera rayCamera;

        public int rayLayer;

        // Up, down, left, right: MoveController's facing order.
        private static readonly int[] dx = { 0, 0, -1, 1 };
        private static readonly int[] dy = { 1, -1, 0, 0 };

        public void CreateMap(int xCount, int yCount)
        {
            map = new NodeMap(xCount, yCount);
        }

        /// <summary>
        /// The cheapest path from start to target, both included (start == target gives [start]).
        /// False when the target is blocked or cannot be reached.
        /// </summary>
        public bool Find(Node start, Node target, out List<Node> path)
        {
            path = null;
            if (map == null || start == null || target == null || !target.walkable)
            {
                return false;
            }

            Dictionary<Node, int> cost = new Dictionary<Node, int>();
            Dictionary<Node, Node> cameFrom = new Dictionary<Node, Node>();
            HashSet<Node> closed = new HashSet<Node>();
            List<Node> open = new List<Node>();
            cost[start] = 0;
            open.Add(start);

            while (open.Count > 0)
            {
                // Lowest cost + distance first; on a tie, the one nearer the target, then the
                // earliest found.
                int best = 0;
                for (int i = 1; i < open.Count; i++)
                {
                    int fi = cost[open[i]] + Distance(open[i], target);
                    int fb = cost[open[best]] + Distance(open[best], target);
                    if (fi < fb || (fi == fb && Distance(open[i], target) < Distance(open[best], target)))
                    {
                        best = i;
                    }
                }
                Node current = open[best];
                open.RemoveAt(best);

                if (current == target)
                {
                    path = new List<Node>();
                    for (Node n = target; n != null; n = cameFrom.ContainsKey(n) ? cameFrom[n] : null)
                    {
                        path.Insert(0, n);
                    }
                    return true;
                }

                closed.Add(current);
                for (int d = 0; d < 4; d++)
                {
                    Node next = map.Get(current.x + dx[d], current.y + dy[d]);
                    if (next == null || !next.walkable || closed.Contains(next))
                    {
                        continue;
                    }
                    int c = cost[current] + 1 + next.penalty;
                    int old;
                    if (!cost.TryGetValue(next, out old))
                    {
                        open.Add(next);
                    }
                    else if (c >= old)
                    {
                        continue;
                    }
                    cost[next] = c;
                    cameFrom[next] = current;
                }
            }

            return false;
        }

        private static int Distance(Node a, Node b)
        {
            return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
        }
    }
}
