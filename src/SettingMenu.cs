using UnityEngine;

/// <summary>
/// Settings screen of the main menu: opened by btnSetting.
/// </summary>
public class SettingMenu : UIMenu
{
    /// <summary>
    /// When true, UserManager.SaveDatas skips the missions and the user prefs.
    /// </summary>
    public static bool notSaveMissionsAndUserPrefs = false;
}
