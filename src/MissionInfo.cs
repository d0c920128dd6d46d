/*
 * Serializable mission save data: id, state and the states of sub-missions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class MissionInfo
{
	public int id;
	public int state;
	public List<int> subStates = new List<int>();
}
