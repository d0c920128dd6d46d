/*
 * A menu that shows a message and, when accepted, calls onAccept and then opens the address in
 * url.
 */
using UnityEngine;

public class UpdateTiper : UIMenu
{
    public const string url = "https://itunes.apple.com/us/app/magic-tower-story/idAPP_STORE_ID?ls=1&mt=8";

    public EventDelegate.Callback onAccept;

    public UILabel labBody;
    public GameObject btnAccept;

    public void SetLabelText(string text)
    {
        labBody.text = text;
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        // Starts closed, so the tip stays hidden until opened.
        openState = OpenState.Closed;

        UIEventListener.Get(btnAccept).onClick = (go) =>
        {
            if (onAccept != null)
            {
                onAccept();
            }
            Application.OpenURL(url);
        };
    }
}
