using UnityEngine;

/// <summary>
/// Equipment upgrade screen, on RoleMenu's object: opened by btnintensify.
/// </summary>
public class EquipIntensify : UIMenu
{
}
