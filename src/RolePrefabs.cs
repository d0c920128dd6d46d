/*
 * Maps string keys to prefabs by linear search. GetGO returns the first matching object, or null
 * when no key matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class StringPairGo
{
	public string key = string.Empty;
	public GameObject val;
}

public class RolePrefabs : MonoBehaviour
{
	public List<StringPairGo> prefabs = new List<StringPairGo>();
	
	public GameObject GetGO(string key)
	{
		StringPairGo p = null;
		for(int i = 0, imax = prefabs.Count; i < imax; i++)
		{
			p = prefabs[i];
			if(p.key == key) return p.val;
		}
		return null;
	}

}
