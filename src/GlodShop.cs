using UnityEngine;

/// <summary>
/// Gold shop screen of the main menu: opened by btnGlod; only its back button is built here.
/// </summary>
public class GlodShop : UIMenu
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
