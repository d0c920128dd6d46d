using UnityEngine;

/// <summary>
/// Gold shop screen of the main menu: opened by btnGlod.
/// </summary>
public class GlodShop : UIMenu
{
}
