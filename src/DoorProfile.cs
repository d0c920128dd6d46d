/*
 * A door profile. Encounter lets the player pass only when the user owns the item with this hashId
 * and its count from UpdateItemNumber with a change of 0 is at least needKey.
 */
using UnityEngine;


public class DoorProfile : Profile
{
	public DoorType type;
	public int needKey = 1;
	
	public override string ToString()
	{
		return string.Format("[DoorProfile : type={0}, needKey={1}, hashId={2}]", type.ToString(), needKey, hashId);
				
	}
	
	public override bool Encounter (NodeData stayIn, NodeData wantTo)
	{
		if(!MonoSingleton<UserManager>.Instance.HasItem(hashId)) return false;
		int number = MonoSingleton<UserManager>.Instance.UpdateItemNumber(hashId, 0);
		if(number < needKey) return false;
		return true;
	}
}
