using UnityEngine;

/// <summary>
/// Equipment extraction screen, on RoleMenu's object: opened by btnExtract; only its back button is built here.
/// </summary>
public class EquipExtract : UIMenu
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
