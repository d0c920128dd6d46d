using UnityEngine;

/// <summary>
/// Help screen of the main menu: opened by btnHelp.
/// </summary>
public class HelpMenu : UIMenu
{
}
