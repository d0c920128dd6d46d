/*
 * Item picked up from a map node. Encounter changes the owned count by rateGet with maxHave as the
 * limit argument and destroys the item's object. It then clears the node and refreshes the role
 * panel. It always returns true.
 */
using UnityEngine;

public class ItemProfile : Profile
{
	public ItemType itemType;
	public EquipType equipType;
	public ConsumableType consumableType;
	public DoorType doorType;
	public int buy;
	[HideInInspector]
	public UIAtlas atlas;
	[HideInInspector]
	public string icon = string.Empty;
	public int rateGet = 1;
	public int maxHave = 10;
	public bool useableInBag;
	public bool showInBag = true;

	public string missionParam = string.Empty;
	
	public override bool Encounter (NodeData stayIn)
	{
		 MonoSingleton<UserManager>.Instance.UpdateItemNumber(hashId, rateGet, maxHave);
		 GlobalManager.mapMgr.DestroyItemGo(stayIn);
		 switch(itemType)
		 {
		 case ItemType.Undefined:	break;
		 case ItemType.Equips:	break;
		 case ItemType.Consumables:	break;
		 // Mission items also add rateGet to the user-pref counter named by missionParam, clamped
		 // to 0..maxHave. For example, a stored 9 with rateGet 1 and maxHave 10 becomes 10, and a
		 // further pickup stays at 10.
		 case ItemType.Mission:	
			if(!string.IsNullOrEmpty(missionParam))
			{
				int amount = MonoSingleton<UserManager>.Instance.userPrefs.GetInt(missionParam);
				amount = Mathf.Clamp(amount + rateGet, 0, maxHave);
				MonoSingleton<UserManager>.Instance.userPrefs.SetInt(missionParam, amount);
			}
			break;
		 case ItemType.Other:	break;
		 }

		 // The node is set to empty with hashId 0 after the item object is destroyed, so the node
		 // no longer refers to this item.
		 stayIn.typeId = Def.Empty;
		 stayIn.hashId = 0;

		 // The two gem items also raise the role profile's red or blue counter by one.
		 switch(hashId)
		 {
		 case Def.HongBaoShi:
			 MonoSingleton<UserManager>.Instance.GetRoleProfile().red ++;
			 break;
		 case Def.LanBaoShi:
			 MonoSingleton<UserManager>.Instance.GetRoleProfile().blue ++;
			 break;
		 }
      
		 MonoSingleton<GameController>.Instance.baseMenu.UpdateRolePanel();
		 return true;
	}
	
	
}
