using UnityEngine;

/// <summary>
/// Equipment extraction screen, on RoleMenu's object: opened by btnExtract.
/// </summary>
public class EquipExtract : UIMenu
{
}
