/*
 * Shows current over maximum health as text and as a fill fraction, for the player from
 * UserManager and for a monster looked up by key.
 */
using UnityEngine;

public class UIHealthBar : MonoBehaviour
{
	public UILabel labRoleHp, labMonsterHp;
	public UISprite spRoleHp, spMonsterHp;
	
	public void UpdateRolePanel()
	{
		int currentHp = UserManager.Instance.GetHealth();
		int maxHp = UserManager.Instance.GetMaxHealth();
		
		NGUITools2.SetLabelText(labRoleHp, currentHp + "/" + maxHp);
		// 1f * forces float division, so 45 of 60 gives 0.75 rather than 0.
		spRoleHp.fillAmount = 1f * currentHp / maxHp;
	}
	
	public void UpdateMonsterPanel(string key, int currentHp)
	{	
		RoleManager roleMgr = UserManager.Instance.monsterMgr;
		
		Role role = roleMgr.GetRole(key);
		
		if(role != null)
		{
			RoleProfile data = role.profileList[0];
			
			NGUITools2.SetLabelText(labMonsterHp, currentHp + "/" + data.health);
			
			// Uses the first profile's health as the maximum, so 30 of 120 gives 0.25.
			spMonsterHp.fillAmount = 1f * currentHp / data.health;
		}
		else
		{
			Debug.LogError(233);
			
			Application.Quit();
		}
	}
}
