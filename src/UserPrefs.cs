/*
 * Stores player preferences as int, float and string values in three dictionaries and converts
 * them to and from a serializable form made of key and value lists. GetData packs the dictionaries
 * into a UserPrefsData with an id, and HashData rebuilds them from one after clearing them.
 * Getters and setters first add a missing key with 0, 0f or the empty string, so reading an
 * unknown key never fails but does add it.
 */
using System.Collections.Generic;

/// <summary>
/// Serializable key and int pair stored in UserPrefsData.spiList.
/// </summary>
[System.Serializable]
public class SPI
{
    public string key = string.Empty;

    public int val;

    public static SPI GetInstance(string key, int val)
    {
        SPI spi = new SPI();
        spi.key = key;
        spi.val = val;

        return spi;
    }
}

/// <summary>
/// Serializable key and float pair stored in spfList.
/// </summary>
[System.Serializable]
public class SPF
{
    public string key = string.Empty;

    public float val;

    public static SPF GetInstance(string key, float val)
    {
        SPF spf = new SPF();
        spf.key = key;
        spf.val = val;

        return spf;
    }
}


/// <summary>
/// Serializable key and string pair stored in spsList.
/// </summary>
[System.Serializable]
public class SPS
{
    public string key = string.Empty;

    public string val = string.Empty;

    public static SPS GetInstance(string key, string val)
    {
        SPS sps = new SPS();
        sps.key = key;
        sps.val = val;

        return sps;
    }
}



/// <summary>
/// List form of the preferences, used for saving and loading because the dictionaries are not
/// written directly.
/// </summary>
[System.Serializable]
public class UserPrefsData
{
    public string id = string.Empty;

    public List<SPI> spiList = new List<SPI>();
    public List<SPF> spfList = new List<SPF>();
    public List<SPS> spsList = new List<SPS>();

    public static UserPrefsData GetInstance(string id)
    {
        UserPrefsData instance = new UserPrefsData();
        instance.id = id;

        return instance;
    }
}

public class UserPrefs
{
    public Dictionary<string, int> spiDic = new Dictionary<string, int>();
    public Dictionary<string, float> spfDic = new Dictionary<string, float>();
    public Dictionary<string, string> spsDic = new Dictionary<string, string>();

    /// <summary>
    /// Dictionary.Add throws on a key repeated within one list, so such data stops partway and
    /// leaves the later dictionaries empty.
    /// </summary>
    public void HashData(UserPrefsData data)
    {
        spiDic.Clear();
        SPI spi = null;
        for (int i = 0, imax = data.spiList.Count; i < imax; i++)
        {
            spi = data.spiList[i];
            spiDic.Add(spi.key, spi.val);
        }

        spfDic.Clear();
        SPF spf = null;
        for (int i = 0, imax = data.spfList.Count; i < imax; i++)
        {
            spf = data.spfList[i];
            spfDic.Add(spf.key, spf.val);
        }

        spsDic.Clear();
        SPS sps = null;
        for (int i = 0, imax = data.spsList.Count; i < imax; i++)
        {
            sps = data.spsList[i];
            spsDic.Add(sps.key, sps.val);
        }
    }

    /// <summary>
    /// Builds fresh lists on each call, so the returned object does not follow later changes to the
    /// dictionaries.
    /// </summary>
    public UserPrefsData GetData(string id)
    {
        UserPrefsData data = UserPrefsData.GetInstance(id);

        foreach (var item in spiDic)
        {
            data.spiList.Add(SPI.GetInstance(item.Key, item.Value));
        }

        foreach (var item in spfDic)
        {
            data.spfList.Add(SPF.GetInstance(item.Key, item.Value));
        }

        foreach (var item in spsDic)
        {
            data.spsList.Add(SPS.GetInstance(item.Key, item.Value));
        }

        return data;
    }

    /// <summary>
    /// Returns false for a missing key even when addDefault has just added it, so a second call
    /// returns true.
    /// </summary>
    public bool HasInt(string key, bool addDefault)
    {
        if (!spiDic.ContainsKey(key))
        {
            if (addDefault) spiDic.Add(key, 0);
            return false;
        }
        else return true;
    }

    public bool HasFloat(string key, bool addDefault)
    {
        if (!spfDic.ContainsKey(key))
        {
            if (addDefault) spfDic.Add(key, 0f);
            return false;
        }
        else return true;
    }

    public bool HasString(string key, bool addDefault)
    {
        if (!spsDic.ContainsKey(key))
        {
            if (addDefault) spsDic.Add(key, string.Empty);
            return false;
        }
        else return true;
    }

    /// <summary>
    /// Reading an unknown key adds it with 0 and returns 0, so that key is included in the next
    /// GetData.
    /// </summary>
    public int GetInt(string key)
    {
        HasInt(key, true);
        return spiDic[key];
    }

    public float GetFloat(string key)
    {
        HasFloat(key, true);
        return spfDic[key];
    }

    public string GetString(string key)
    {
        HasString(key, true);
        return spsDic[key];
    }

    public void SetInt(string key, int val)
    {
        HasInt(key, true);
        spiDic[key] = val;
    }

    public void SetFloat(string key, float val)
    {
        HasFloat(key, true);
        spfDic[key] = val;
    }

    public void SetString(string key, string val)
    {
        HasString(key, true);
        spsDic[key] = val;
    }

    /// <summary>
    /// Deleting a missing key does nothing.
    /// </summary>
    public void DeleteInt(string key)
    {
        if (HasInt(key, false))
        {
            spiDic.Remove(key);
        }
    }

    public void DeleteFloat(string key)
    {
        if (HasFloat(key, false))
        {
            spfDic.Remove(key);
        }
    }

    public void DeleteString(string key)
    {
        if (HasString(key, false))
        {
            spsDic.Remove(key);
        }
    }

    /// <summary>
    /// Empties memory only; the file keeps the old values until SaveUserPrefsData writes the next
    /// GetData.
    /// </summary>
    public void DeleteAll()
    {
        spiDic.Clear();
        spfDic.Clear();
        spsDic.Clear();
    }
}
