/*
 * Base mission. Its state lives in a MissionInfo and moves through Locked, UnLocked, Finished and
 * Awarded. It also has a next mission, awards and sub-missions. Subclasses set currentStep and
 * maxStep in OnUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Mission : MonoBehaviour
{
	public const int Locked = 0;
	public const int UnLocked = 1;
	public const int Finished = 2;
	public const int Awarded = 3;
	public Mission next;

	public MissionInfo info = new MissionInfo();

	public List<AwardPart> awards = new List<AwardPart>();

	public List<Mission> subMissions = new List<Mission>();

	public virtual void OnUpdate()
	{

	}

	/// <summary>
	/// Acts only on a Finished mission: grants the gold and diamond awards, then sets Awarded. A
	/// repeated call grants nothing, and the other award types give nothing here.
	/// </summary>
	public void OnAward()
	{
		if(state != Finished)
			return;
		AwardPart part = null;
		for(int i = 0, imax = awards.Count; i < imax; i++)
		{
			part = awards[i];
			switch(part.type)
			{
			case AwardType.None:
				break;
			case AwardType.Glod:
				MonoSingleton<UserManager>.Instance.UpdateGlod(part.amount);
				break;
			case AwardType.Diamond:
				MonoSingleton<UserManager>.Instance.UpdateDiamond(part.amount);
				break;
			case AwardType.Exp:
				break;
			case AwardType.Equipment:
				break;
			}
		}
		state = Awarded;
	}

	public int state
	{ 
		get{ return info.state; }
		set{ info.state = value; }
	}

	public int currentStep{ get; protected set; }
	public int maxStep{ get; protected set; }

}
