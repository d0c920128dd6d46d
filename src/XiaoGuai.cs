/*
 * Holds a prefab and a list of key entries. GetSkin returns val of the first entry whose key
 * matches, or an empty string when none does.
 */
using UnityEngine;
using System.Collections.Generic;

public class XiaoGuai : MonoBehaviour
{
	public GameObject prefab;
	public List<SPS> all = new List<SPS>();

	public string GetSkin(string key)
	{
		SPS p = null;
		for(int i = 0, imax = all.Count; i < imax; i++)
		{
			p = all[i];
			if(p.key == key) return p.val;
		}
		return string.Empty;
	}
}
