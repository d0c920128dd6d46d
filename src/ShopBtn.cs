/*
 * Shop button. On click it finds the GameController2 once and checks the chosen cost against the
 * player data. If the player can pay, it deducts the cost, applies the goods, and refreshes a role
 * status panel if one is found. Diamonds are checked and spent through the user manager, not the
 * player data.
 */
using UnityEngine;

public class ShopBtn : MonoBehaviour
{
	public enum CostType{
		Glod,
		Exp,
		LanYaoShi,
		HuangYaoShi,
		HongYaoShi,
		Diamond}

	public enum GoodsType{
		HpUp,
		AtkUp,
		DefUp,
		GlodUp,
		ExpUp,
		LvUp,
		LanYaoShi,
		HuangYaoShi,
		HongYaoShi}

	public CostType costType;
	public GoodsType goodsType;
	
	public int amount;
	public int cost;

	GameController2 g2;
	UIRoleStatus ui;
	
	void OnClick()
	{
		if(g2 == null)
		{
			g2 = FindObjectOfType<GameController2>();
		}
		
		if(g2 == null) return;
		
		if(goodsType == GoodsType.LvUp)
		{
			// Level purchases are refused at level 100 or above, but the gain itself is not
			// limited: level 99 with amount 5 becomes 104.
			if(g2.data.lv >= 100) return;
		}
		
		// don is true only when the player can pay; the cost and goods are applied only in that
		// case.
		bool don = false;
		
		switch(costType)
		{
		case CostType.Glod:
			don = g2.data.glod >= cost;
			break;
		case CostType.Exp:
			don = g2.data.exp >= cost;
			break;
		case CostType.LanYaoShi:
			don = g2.data.blue >= cost;
			break;
		case CostType.HuangYaoShi:
			don = g2.data.yellow >= cost;
			break;
		case CostType.HongYaoShi:
			don = g2.data.red >= cost;
			break;
		case CostType.Diamond:
			don = (MonoSingleton<UserManager>.Instance.profile.diamond >= cost);
			break;
		}
		
		if(don)
		{
			switch(costType)
			{
			case CostType.Glod:
				g2.data.glod -= cost;
				break;
			case CostType.Exp:
				g2.data.exp -= cost;
				break;
			case CostType.LanYaoShi:
				g2.data.blue -= cost;
				break;
			case CostType.HuangYaoShi:
				g2.data.yellow -= cost;
				break;
			case CostType.HongYaoShi:
				g2.data.red -= cost;
				break;
			case CostType.Diamond:
				MonoSingleton<UserManager>.Instance.UpdateDiamond(-cost);
				break;
			}

			switch(goodsType)
			{
			case GoodsType.HpUp:
				g2.data.hp += amount;
				break;
			case GoodsType.AtkUp:
				g2.data.atk += amount;
				break;
			case GoodsType.DefUp:
				g2.data.def += amount;
				break;
			case GoodsType.GlodUp:
				g2.data.glod += amount;
				break;
			case GoodsType.ExpUp:
				g2.data.exp += amount;
				break;
			// Each level purchase adds amount levels but a fixed 7 attack, 7 defense and 1000 hp,
			// whatever amount is.
			case GoodsType.LvUp:
				g2.data.lv += amount;
				g2.data.atk += 7;
				g2.data.def += 7;
				g2.data.hp += 1000;
				break;
			// Key goods add exactly one key each and ignore amount.
			case GoodsType.LanYaoShi:
				g2.data.blue++;
				break;
			case GoodsType.HuangYaoShi:
				g2.data.yellow++;
				break;
			case GoodsType.HongYaoShi:
				g2.data.red++;
				break;
			}
			
			if(ui == null)
			{
				ui = FindObjectOfType<UIRoleStatus>();
			}
			
			if(ui != null)
			{
				ui.UpdatePanel();
			}
		}
	}
}
