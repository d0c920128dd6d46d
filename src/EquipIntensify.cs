using UnityEngine;

/// <summary>
/// Equipment upgrade screen, on RoleMenu's object: opened by btnintensify; only its back button is built here.
/// </summary>
public class EquipIntensify : UIMenu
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
