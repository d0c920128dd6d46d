/*
 * Walks a character along a grid path one node at a time, with one NGUI TweenPosition per step and
 * a chain of callbacks. StartMove queues the path, and MoveNext pops one node, asks checkLimits
 * whether the step is allowed, updates the facing and tweens to the node's widget. The tween's
 * finish handler then either ends the move or, if toNextEnd agrees, calls MoveNext again. The
 * moving flag, the target node and cachePath are shared by these methods and reset by StopMove and
 * Init.
 */
using UnityEngine;
using System.Collections.Generic;
using AStar;

public class MoveController : MonoBehaviour
{
    public CallbackBool<Node, Node> checkLimits;

    public Callback<Node, Node> checkFailed;
    public Callback<int> directionChange;
    public Callback<Node, Node> toNextBegin;
    public CallbackBool<Node> toNextEnd;
    public Callback moveBegin;
    public Callback moveEnd;

    public Callback moveStop;

    private AStarManager _astarMgr;

    private AStarManager astarMgr
    {
        get
        {
            if (_astarMgr == null)
            {
                _astarMgr = GlobalManager.Instance.astarMgr;
            }
            return _astarMgr;
        }
    }

    private TweenPosition tween;

    public float moveTime = 0.33f;

    public bool moving { get; private set; }

    public int lastDirection { get; private set; }

    public List<Node> cachePath { get; private set; }

    public Node to { get; private set; }

    /// <summary>
    /// While a step is in progress, the node being moved to counts as the current one. Otherwise
    /// the node under moveTarget is found by a ray cast from one unit further along +z, pointing
    /// back along -z onto astarMgr.rayLayer, and mapped through mapMgr.nodeDatas to grid
    /// coordinates. Returns null if no mapped object is hit.
    /// </summary>
    public Node current
    {
        get
        {
            if (to != null && moving)
            {
                return to;
            }
            var ray = new Ray(moveTarget.position + new Vector3(0, 0, 1), Vector3.back);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, astarMgr.rayLayer))
            {
                var go = hit.collider.gameObject;
                if (GlobalManager.mapMgr.nodeDatas.ContainsKey(go))
                {
                    var nd = GlobalManager.mapMgr.nodeDatas[go];
                    return astarMgr.map.Get(nd.x, nd.y);
                }
            }
            Debug.LogWarning("233");
            return null;
        }
    }
    public static int GetDirection(Node from, Node to)
    {
        // The same node, the same coordinates or a diagonal offset all give Undefined; only a
        // straight move along one axis yields a direction, with a larger y meaning Up.
        if (from == to || (from.x == to.x && from.y == to.y) || (from.x != to.x && from.y != to.y))
        {
            return Def.Undefined;
        }
        if (to.y > from.y)
        {
            return Def.Up;
        }
        if (to.y < from.y)
        {
            return Def.Down;
        }
        if (to.x < from.x)
        {
            return Def.Left;
        }
        if (to.x > from.x)
        {
            return Def.Right;
        }
        return Def.Undefined;
    }
    public static int GetDirection(NodeData from, NodeData to)
    {
        if (from == to || (from.x == to.x && from.y == to.y) || (from.x != to.x && from.y != to.y))
        {
            return Def.Undefined;
        }
        if (to.y > from.y)
        {
            return Def.Up;
        }
        if (to.y < from.y)
        {
            return Def.Down;
        }
        if (to.x < from.x)
        {
            return Def.Left;
        }
        if (to.x > from.x)
        {
            return Def.Right;
        }
        return Def.Undefined;
    }
    public static int GetDirection(Vector3 from,Vector3 to)
    {
        // There is no diagonal check here: y is compared first, so an offset of (1, 1) gives Up.
        if (to.y > from.y)
        {
            return Def.Up;
        }
        if (to.y < from.y)
        {
            return Def.Down;
        }
        if (to.x < from.x)
        {
            return Def.Left;
        }
        if (to.x > from.x)
        {
            return Def.Right;
        }
        return Def.Undefined;
    }

    public float uiScale
    {
        get
        {
            return uiRoot.transform.localScale.x;
        }
    }

    public Transform moveTarget { get; private set; }

    public UIRoot uiRoot { get; private set; }

    /// <summary>
    /// Must run before any move. The starting facing is Down.
    /// </summary>
    public void Init(Transform moveTarget, UIRoot uiRoot)
    {
        this.moveTarget = moveTarget;
        this.uiRoot = uiRoot;
        moving = false;
        lastDirection = Def.Down;
        // StopMove and CachePath work on this list, so they rely on Init having created it.
        cachePath = new List<Node>();
        to = null;
    }

    public void StopMove()
    {
        to = null;
        moving = false;
        cachePath.Clear();
        if (moveStop != null)
        {
            moveStop();
        }
    }
    public void StartMove(List<Node> newPath) 
    {
        if (newPath == null || newPath.Count == 0)
        {
            Debug.LogWarning("233");
            return;
        }
        // Both branches fire moveBegin and start the new path; a running move is stopped first,
        // which empties the queued steps and fires moveStop before moveBegin.
        if (moving)
        {
            StopMove();
            if (moveBegin != null)
            {
                moveBegin();
            }
            MovePath(newPath);
        }
        else
        {
            if (moveBegin != null)
            {
                moveBegin();
            }
            MovePath(newPath);
        }
    }

    private bool CachePath(List<Node> path)
    {
        cachePath.AddRange(path);
        // If the mover already stands exactly on the first node's widget, that node is dropped;
        // e.g. path [A, B, C] starting on A leaves [B, C]. Returns false when no step is left.
        var n = path[0];
        var widget = GlobalManager.mapMgr.widgets[n.x, n.y].transform;
        if (moveTarget.position == widget.position)
        {
            cachePath.RemoveAt(0);
        }
        return cachePath.Count > 0;
    }
    private void MovePath(List<Node> path)
    {
        if (CachePath(path))
        {
            // Set before MoveNext while to is still null, so the first step's start node comes
            // from the ray cast and later steps reuse the previous target through current.
            moving = true;
            MoveNext();
        }
        else
        {
            Debug.LogWarning("233");
        }
    }
    private void MoveNext()
    {
        var from = current;
        to = cachePath[0];
        cachePath.RemoveAt(0);
        // rejected is set when checkLimits rejects the step. Only then is the tween skipped.
        bool rejected = false;
        if (checkLimits != null)
        {
            // A rejected step stops the move, which leaves nothing queued, and it skips the facing
            // update and the tween.
            if (!checkLimits(from, to))
            {
                StopMove();
                rejected = true;
                if (checkFailed != null) checkFailed(from,to);
            }
            else if(toNextBegin != null)
            {
                toNextBegin(from, to);
            }
        }
        else if (toNextBegin != null)
        {
            toNextBegin(from, to);
        }

        if (!rejected)
        {
            var direction = GetDirection(from, to);
            // Grid coordinates give Undefined for a step onto the same node, so the facing is
            // taken from the world positions of the mover and the widget instead.
            if (from == to)
            {
                var p = GlobalManager.mapMgr.widgets[to.x, to.y].transform.position;
                direction = GetDirection(moveTarget.position, p);
            }
            // Still Undefined here means the mover already sits on the widget: the facing is left
            // alone and the finish handler runs at once without a tween.
            if (from == to && direction == Def.Undefined)
            {
            }
            else if (direction != lastDirection)
            {
                if (directionChange != null)
                {
                    directionChange(direction);
                }
                lastDirection = direction;
            }
            var target = GlobalManager.mapMgr.widgets[to.x, to.y].transform.position;

            float nodeLenght = 0;
            Vector3 firstCell = Vector3.zero;
            Vector3 nextCell = Vector3.zero;
            // One cell's world length along the facing axis, measured between the first two
            // widgets of the grid.
            switch (lastDirection)
            {
                case Def.Down:
                case Def.Up:
                    firstCell = GlobalManager.mapMgr.widgets[0, 0].transform.position;
                    nextCell = GlobalManager.mapMgr.widgets[0, 1].transform.position;
                    break;
                case Def.Left:
                case Def.Right:
                    firstCell = GlobalManager.mapMgr.widgets[0, 0].transform.position;
                    nextCell = GlobalManager.mapMgr.widgets[1, 0].transform.position;
                    break;
                default:
                    Debug.LogError(lastDirection);
                    break;
            }
            nodeLenght = Vector3.Distance(firstCell, nextCell);
            // The duration scales with distance, so one full cell takes moveTime; e.g. half a cell
            // with moveTime 0.33 takes 0.165 seconds.
            var time = Vector3.Distance(moveTarget.position, target) / nodeLenght * moveTime;

            // Adds the target's offset, expressed in moveTarget's local space, to its
            // localPosition, so the tween's end value is a local position.
            target = moveTarget.localPosition + moveTarget.InverseTransformPoint(target);

            EventDelegate.Callback cb = () =>
            {
                // With the queue empty the move ends, moveEnd fires and the tween component is
                // destroyed; otherwise toNextEnd can veto the next step, which stops the move.
                if (cachePath.Count == 0)
                {
                    to = null;
                    moving = false;

                    if (moveEnd != null)
                    {
                        moveEnd();
                    }
                    if (tween != null)
                    {
                        Destroy(tween);
                    }
                }
                else
                {
                    bool isOkToNext = true;
                    if (toNextEnd != null)
                    {
                        isOkToNext = toNextEnd(to);
                    }
                    if (isOkToNext)
                    {
                        MoveNext();
                    }
                    else
                    {
                        StopMove();
                    }
                }
            };
            if (from == to && direction == Def.Undefined)
            {
                cb();
            }
            else
            {
                tween = TweenPosition.Begin(moveTarget.gameObject, time, target);
                tween.SetOnFinished(() =>
                {
                    cb();
                }
                , true);
            }
        }
    }
}
