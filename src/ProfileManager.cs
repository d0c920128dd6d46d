using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looks profiles up by hashId. HashProfiles collects the Profiles on this object and its active
/// children afresh, in child order (the bag order for items).
/// </summary>
public class ProfileManager : MonoBehaviour
{
    private List<Profile> all = new List<Profile>();
    private Dictionary<int, Profile> byHashId = new Dictionary<int, Profile>();

    public void HashProfiles()
    {
        all.Clear();
        byHashId.Clear();
        Profile[] profiles = GetComponentsInChildren<Profile>();
        for (int i = 0; i < profiles.Length; i++)
        {
            Profile p = profiles[i];
            all.Add(p);
            // With a repeated hashId the first profile wins.
            if (byHashId.ContainsKey(p.hashId))
            {
                Debug.LogWarning("Repeated profile hashId " + p.hashId + " in " + name);
            }
            else
            {
                byHashId.Add(p.hashId, p);
            }
        }
    }

    /// <summary>
    /// False when no profile has that hashId, or when it is not a T.
    /// </summary>
    public bool GetProfile<T>(int hashId, out T profile) where T : Profile
    {
        profile = null;
        Profile p;
        if (byHashId.TryGetValue(hashId, out p))
        {
            profile = p as T;
        }
        return profile != null;
    }

    public List<Profile> GetProfileList()
    {
        return new List<Profile>(all);
    }
}
