using UnityEngine;
using System.Collections;

/// <summary>
/// A prompt with a title, a body and cancel and/or accept buttons. It often shares its GameObject
/// with a controller, so it shows and hides only rootGo. The buttons only call onAccept/onCancel;
/// the handlers close the tip themselves.
/// </summary>
public class GenericTip : MonoBehaviour
{
    public enum TipType
    {
        Cancel,
        CancelOrAccept,
        Accept
    }

    public EventDelegate.Callback onAccept;
    public EventDelegate.Callback onCancel;
    /// <summary>
    /// Called once the close animation has ended, at least one frame after Open(false), so it may
    /// be set on the tip that Open(false) returns. Cleared when it fires.
    /// </summary>
    public EventDelegate.Callback onCloseFinished;

    public GameObject rootGo;
    public UILabel labTitle;
    public UILabel labContent;
    public GameObject btnAccept;
    public GameObject btnCancel;

    public float closeDuration = 0.15f;

    private bool closing;
    // Bumped by each open and each new close, so a close interrupted by a reopen does not finish.
    private int openCount;

    protected virtual void Awake()
    {
        UIEventListener.Get(btnAccept).onClick = (go) =>
        {
            if (onAccept != null)
            {
                onAccept();
            }
        };
        UIEventListener.Get(btnCancel).onClick = (go) =>
        {
            if (onCancel != null)
            {
                onCancel();
            }
        };
        // Starts closed.
        if (rootGo != null)
        {
            rootGo.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the texts and shows the buttons of type; works on an open tip too.
    /// </summary>
    public void SetType(string title, string content, TipType type)
    {
        if (labTitle != null)
        {
            labTitle.text = title;
        }
        if (labContent != null)
        {
            labContent.text = content;
        }
        ShowButtons(type != TipType.Accept, type != TipType.Cancel);
    }

    protected void ShowButtons(bool cancel, bool accept)
    {
        btnCancel.SetActive(cancel);
        btnAccept.SetActive(accept);
    }

    /// <summary>
    /// Opens or closes the tip and returns it. Closing plays a short shrink, then hides rootGo and
    /// calls onCloseFinished.
    /// </summary>
    public GenericTip Open(bool open)
    {
        if (open)
        {
            openCount++;
            closing = false;
            rootGo.SetActive(true);
            rootGo.transform.localScale = Vector3.one;
            // The tip may sit under a paused owner; an open tip is always clickable.
            NGUITools.SetLayer(rootGo, UIBehaviour.ResumeLayer);
        }
        else if (!closing)
        {
            // A close of a tip that is already shut still reports its end, one frame later.
            openCount++;
            closing = true;
            // No clicks while it shrinks.
            NGUITools.SetLayer(rootGo, UIBehaviour.PausedLayer);
            StartCoroutine(Close(openCount));
        }
        return this;
    }

    IEnumerator Close(int count)
    {
        Transform t = rootGo.transform;
        float time = 0f;
        do
        {
            yield return null;
            if (count != openCount)
            {
                yield break;
            }
            time += Time.deltaTime;
            float f = closeDuration > 0f ? time / closeDuration : 1f;
            t.localScale = Vector3.one * (f < 1f ? 1f - f : 0f);
        }
        while (time < closeDuration - 1e-4f);

        closing = false;
        rootGo.SetActive(false);
        t.localScale = Vector3.one;

        EventDelegate.Callback cb = onCloseFinished;
        onCloseFinished = null;
        if (cb != null)
        {
            cb();
        }
    }
}
