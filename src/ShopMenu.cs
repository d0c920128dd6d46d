using UnityEngine;

/// <summary>
/// Shop screen of the main menu: opened by btnShop.
/// </summary>
public class ShopMenu : UIMenu
{
}
