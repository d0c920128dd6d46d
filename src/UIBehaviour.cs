using UnityEngine;

public enum OpenState
{
    Opened,
    Closed
}

/// <summary>
/// Base of the project's screens and tips. The visuals hang under rootGo, which Open shows and hides;
/// the component's own GameObject is never switched off, because controllers share it.
/// </summary>
public class UIBehaviour : MonoBehaviour
{
    /// <summary>
    /// Layers the pause helpers move controls between. The UI camera does not send clicks to
    /// objects on PausedLayer.
    /// </summary>
    public const int PausedLayer = 10;
    public const int ResumeLayer = 8;

    public GameObject rootGo;

    [HideInInspector]
    public OpenState openState;

    void Awake()
    {
        OnAwake();
        // The subclass picks the starting state in OnAwake; the root follows it.
        if (rootGo != null)
        {
            rootGo.SetActive(openState == OpenState.Opened);
        }
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnOpen()
    {
    }

    protected virtual void OnClose()
    {
    }

    /// <summary>
    /// Blocks input on everything under rootGo.
    /// </summary>
    public virtual void OnPause()
    {
        if (rootGo != null)
        {
            NGUITools.SetLayer(rootGo, PausedLayer);
        }
    }

    public virtual void OnResume()
    {
        if (rootGo != null)
        {
            NGUITools.SetLayer(rootGo, ResumeLayer);
        }
    }

    /// <summary>
    /// Shows or hides rootGo and runs OnOpen or OnClose. Does nothing when already in that state.
    /// </summary>
    public void Open(bool open)
    {
        if (open == (openState == OpenState.Opened))
        {
            return;
        }

        if (open)
        {
            openState = OpenState.Opened;
            if (rootGo != null)
            {
                rootGo.SetActive(true);
                // A tip that lives under its owner's root was paused with the owner; opening it
                // makes it clickable again.
                if (rootGo.layer == PausedLayer)
                {
                    NGUITools.SetLayer(rootGo, ResumeLayer);
                }
            }
            OnOpen();
        }
        else
        {
            openState = OpenState.Closed;
            if (rootGo != null)
            {
                rootGo.SetActive(false);
            }
            OnClose();
        }
    }
}
