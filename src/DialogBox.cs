using UnityEngine;

/// <summary>
/// Plays a DialogItem one part at a time in a label; each click on btnNext shows the next part,
/// and after the last one the box hides and calls onDialogFinished. While it runs the map takes
/// no clicks: the callers leave GameController enabled during some dialogs and rely on the box
/// covering the map.
/// </summary>
public class DialogBox : MonoBehaviour
{
    public EventDelegate.Callback onDialogFinished;

    public GameObject rootGo;
    public UILabel labDialog;
    /// <summary>
    /// The clickable cover in front of the map.
    /// </summary>
    public GameObject btnNext;

    private DialogItem item;
    private int index;
    private bool running;
    private bool controllerWasEnabled;

    void Awake()
    {
        UIEventListener.Get(btnNext).onClick = (go) =>
        {
            Next();
        };
        rootGo.SetActive(false);
    }

    public void Begin(DialogItem dialog)
    {
        item = dialog;
        index = 0;
        rootGo.SetActive(true);
        NGUITools.SetLayer(rootGo, UIBehaviour.ResumeLayer);

        // Map clicks go through GameController; it ignores them while disabled.
        GameController gc = MonoSingleton<GameController>.Instance;
        if (!running && gc != null)
        {
            controllerWasEnabled = gc.enabled;
            gc.enabled = false;
        }
        running = true;
        ShowPart();
    }

    void Next()
    {
        if (!running)
        {
            return;
        }
        index++;
        if (item != null && index < item.dialog.Count)
        {
            ShowPart();
            return;
        }

        running = false;
        item = null;
        rootGo.SetActive(false);
        GameController gc = MonoSingleton<GameController>.Instance;
        if (gc != null)
        {
            gc.enabled = controllerWasEnabled;
        }
        if (onDialogFinished != null)
        {
            onDialogFinished();
        }
    }

    void ShowPart()
    {
        string text = string.Empty;
        if (item != null && index < item.dialog.Count)
        {
            text = item.dialog[index].ToString();
        }
        labDialog.text = text;
    }
}
