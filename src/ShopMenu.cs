using UnityEngine;

/// <summary>
/// Shop screen of the main menu: opened by btnShop; only its back button is built here.
/// </summary>
public class ShopMenu : UIMenu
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
