using UnityEngine;

/// <summary>
/// The hero's animation state on the map. AnimDirec follows MoveController's facing codes
/// (0 up, 1 down, 2 left, 3 right). SetState records the state and facing the game asks for.
/// </summary>
public class RoleAnimInMap : MonoBehaviour
{
    public enum AnimState
    {
        Idle,
        Move
    }

    public enum AnimDirec
    {
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3
    }

    [HideInInspector]
    public AnimState lastState = AnimState.Idle;

    [HideInInspector]
    public AnimDirec lastDirec = AnimDirec.Down;

    public void SetState(AnimState state, AnimDirec direc)
    {
        lastState = state;
        lastDirec = direc;
    }
}
