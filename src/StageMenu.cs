using UnityEngine;

/// <summary>
/// Stage screen of the main menu: opened by btnStage; only its back button is built here.
/// </summary>
public class StageMenu : UIMenu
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
