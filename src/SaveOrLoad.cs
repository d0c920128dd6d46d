using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// Writes and reads save data as JSON: the public fields of each object, as Unity serializes them
/// (NodeData[,] as nested arrays, x first). Save creates missing folders. Load returns false for a
/// missing or unreadable file and then leaves the result as it was. With fromResources the path is
/// the name of a data file shipped in the Resources folder beside the program ("profile" reads
/// Resources/profile.json).
/// </summary>
public static class SaveOrLoad
{
    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new PublicFieldsResolver(),
        // Lists made by field initialisers are replaced, not appended to.
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        MissingMemberHandling = MissingMemberHandling.Ignore
    };

    public static void Save<T>(string path, T obj)
    {
        try
        {
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllText(path, JsonConvert.SerializeObject(obj, settings));
        }
        catch (Exception e)
        {
            Debug.LogError("Save failed: " + path + " (" + e.Message + ")");
        }
    }

    public static bool Load<T>(string path, bool fromResources, ref T obj)
    {
        string file = fromResources ? AppContext.BaseDirectory + "Resources/" + path + ".json" : path;
        if (!File.Exists(file))
        {
            return false;
        }
        try
        {
            T result = JsonConvert.DeserializeObject<T>(File.ReadAllText(file), settings);
            if (result == null)
            {
                return false;
            }
            obj = result;
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Load failed: " + file + " (" + e.Message + ")");
            return false;
        }
    }

    /// <summary>
    /// Only public instance fields not marked [NonSerialized]; properties are left out.
    /// </summary>
    private class PublicFieldsResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            foreach (FieldInfo f in objectType.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly)
                {
                    members.Add(f);
                }
            }
            return members;
        }
    }
}
