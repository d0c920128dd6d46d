using UnityEngine;

/// <summary>
/// Help screen of the main menu: opened by btnHelp; only its back button is built here.
/// </summary>
public class HelpMenu : UIMenu
{
    protected override void OnAwake()
    {
        openState = OpenState.Closed;
        if (btnBack != null)
        {
            UIEventListener.Get(btnBack).onClick = (go) =>
            {
                OnBack();
            };
        }
    }
}
