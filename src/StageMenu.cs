using UnityEngine;

/// <summary>
/// Stage screen of the main menu: opened by btnStage.
/// </summary>
public class StageMenu : UIMenu
{
}
