/*
 * Collects the Equipment components under this object and finds one by its English name, while the
 * static helpers turn a level into price, stat and odds values.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentManager : MonoBehaviour 
{
    [HideInInspector]
    public List<Equipment> all = new List<Equipment>();

    public static int CalculatePay(int lv, int buy)
    {
        // Level 1 gives 0; e.g. level 2 with buy 10 gives floor(1 * 10 * 1.1) = 11.
        return Mathf.FloorToInt((lv - 1) * buy * 1.1f);
    }
    public static int CalculateHealth(int lv, int baseHealth)
    {
        return Mathf.FloorToInt((lv - 1) * baseHealth * 1.2f);
    }
    public static int CalculateOdds(int lv)
    {
        return (10 - lv) * 10;
    }

    public void Hash()
    {
        // Appends without clearing, so each call adds the children again.
        all.AddRange(GetComponentsInChildren<Equipment>());
    }
    public Equipment GetEquipment(string key)
    {
        Equipment item = null;
        for (int i = 0, imax = all.Count; i < imax; i++)
        {
            item = all[i];
            if (item.profile.equipmentName == key)
            {
                return item;
            }
        }
        return null;
    }
}
