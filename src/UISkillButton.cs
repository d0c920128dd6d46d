/*
 * A skill button that becomes usable once the power bar holds at least powerNeed. Its click
 * handler, set in Awake, only acts during the player's input turn. It records the skill index,
 * spends the power, removes every PowerButton, fires PowerButton.onFinished and refreshes the
 * skill icons. UpdatePanel swaps sprites and shows or hides the button by scale.
 */
using UnityEngine;

public class UISkillButton : MonoBehaviour 
{
	public int powerNeed;
	public UISprite spIcon, spBtn;
	public GameObject goIcon, goBtn;
	public GameObject goOffset;
	
	[HideInInspector]
	public BattleMenu bMenu;
	
	[HideInInspector]
	public string activeName = string.Empty;
	
	[HideInInspector]
	public string inactiveName = string.Empty;
	
	void Awake ()
	{
		UIEventListener.Get(goBtn).onClick = delegate (GameObject go) {
			BattleController bc = BattleController.Instance;
			
			if(bc.turn == BattleTurn.Player && bc.state == BattleState.HandleInput && allowToUse)
			{
				bc.applySkillIndex = bMenu.btns.IndexOf(this);
				
				bc.noPassThisTurn = true;
				
				int from = bMenu.powerBar.curPower;
				int to = from - powerNeed;

				bMenu.powerBar.UpdatePowerBar(from, to);
				
				UpdatePanel();
				
				// Clearing powerUp and the actives list discards pending power from the buttons
				// destroyed below.
				PowerButton.powerUp = 0;
				
				PowerButton[] pb = FindObjectsOfType<PowerButton>();
				
				for(int i = pb.Length - 1; i >= 0; i--)
				{
					Destroy(pb[i].gameObject);
				}
				
				// Called without a null check, so onFinished must be set before a skill is used.
				PowerButton.onFinished();
				
				PowerButton.actives.Clear();
				
				bMenu.UpdateSkillBtnIcon();
			}
		};
		
		// Starts hidden at zero scale and paused, and UpdatePanel reveals it once power is enough.
		goOffset.transform.localScale = Vector3.zero;
		
		
		
		PauseHelper.Pause(goBtn);
	}
	
	public bool allowToUse
	{
		get
		{
			return GameController.Instance.battleMenu.powerBar.curPower >= powerNeed;
		}
	}
	public void UpdatePanel()
	{
		if(allowToUse)
		{
			spIcon.spriteName = activeName;
			spBtn.spriteName = activeName;
			
			TweenScale.Begin(goOffset, 0.1f, Vector3.one).SetOnFinished(new EventDelegate.Callback(delegate(){
				PauseHelper.Resmue(goBtn);
			}), true);
			
		}
		else
		{
			
			spIcon.spriteName = inactiveName;
			spBtn.spriteName = inactiveName;
			
			PauseHelper.Pause(goBtn);
			TweenScale.Begin(goOffset, 0.1f, Vector3.zero);
		}
	}
}
