using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looks Roles up by key. Hash collects the Roles on this object and its active children afresh.
/// </summary>
public class RoleManager : MonoBehaviour
{
    private List<Role> all = new List<Role>();

    public void Hash()
    {
        all.Clear();
        all.AddRange(GetComponentsInChildren<Role>());
    }

    /// <summary>
    /// Null when no Role has that key.
    /// </summary>
    public Role GetRole(string key)
    {
        for (int i = 0, imax = all.Count; i < imax; i++)
        {
            if (all[i].key == key)
            {
                return all[i];
            }
        }
        return null;
    }
}
