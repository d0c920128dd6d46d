using UnityEngine;

/// <summary>
/// The defeat popup. Its accept button only calls onAccept; the caller closes it.
/// </summary>
public class LoserTip : MonoBehaviour
{
    public EventDelegate.Callback onAccept;

    public GameObject rootGo;
    public GameObject btnAccept;

    void Awake()
    {
        UIEventListener.Get(btnAccept).onClick = (go) =>
        {
            if (onAccept != null)
            {
                onAccept();
            }
        };
        // Starts closed.
        rootGo.SetActive(false);
    }

    public LoserTip Open(bool open)
    {
        rootGo.SetActive(open);
        return this;
    }
}
