using UnityEngine;

/// <summary>
/// Settings screen of the main menu: opened by btnSetting; only its back button is built here.
/// </summary>
public class SettingMenu : UIMenu
{
    /// <summary>
    /// When true, UserManager.SaveDatas skips the missions and the user prefs.
    /// </summary>
    public static bool notSaveMissionsAndUserPrefs = false;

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
