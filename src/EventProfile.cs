/*
 * Profile that tags a map event kind, with a shop id used by shop events.
 */
using UnityEngine;

public class EventProfile : Profile
{
	public enum EType{Error, BattleTrigger, Dialog, Other, Shop}
	public EType eventType = EType.BattleTrigger;
	public int shopId;
}
