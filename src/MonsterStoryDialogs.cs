/*
 * Serializable ids of the begin, happy-end and bad-end dialogs. HasDialog treats any positive id
 * as a dialog.
 */
using UnityEngine;
using System;

[Serializable]
public class MonsterStoryDialogs
{
	public int begin;
	public int happyEnd;
	public int badEnd;
	
    public static bool HasDialog(int id)
    {
		return id > 0;
    }
}
