/*
 * Runs a one-on-one, turn-based fight between the player's role and a single monster inside a
 * room. BeginInRoom fades in, spawns both prefabs and wires PowerButton.onFinished to BeginMove.
 * Each turn then runs BeginMove, BeginAttack, EndAttack and End in that order, with iTween move
 * callbacks and Spine animation-finished delegates chaining one step to the next. CalculateHUDText
 * builds the damage text that HandleEvents shows on each "combo" animation event, and EndAttack
 * applies the same formulas to the health values. End either swaps turns or, when the defender's
 * health reaches 0, shows the win or loss tip, grants rewards and reports the outcome through
 * onFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;

public class BattleController : MonoSingleton<BattleController>
{
	/// <summary>
	/// -1 means a plain attack. 0 or more indexes the same slot in the role's allSkills, the
	/// profile's skillList and the animation's all list. End resets it to -1 after every turn.
	/// </summary>
	[HideInInspector]
	public int applySkillIndex = -1;
	[HideInInspector]
	public BattleTurn turn;
	[HideInInspector]
	public BattleState state;
	/// <summary>
	/// Must be set true before the player's turn starts. BeginMove clears it, and if it was false
	/// the player's turn ends with no attack.
	/// </summary>
	[HideInInspector]
	public bool noPassThisTurn;
	public BattleMode mode = BattleMode.Room;

	public Callback<bool> onFinished;
	
	/// <summary>
	/// Counts player turns, including turns that end without an attack. The boss auto-skill
	/// interval is measured against it.
	/// </summary>
	public int battleTurns{get;private set;}
	/// <summary>
	/// The active self-buff, a clone that holds the level it was cast at. Its affectTurns drops by
	/// one at the start of each player turn, and End removes the buff once that reaches 0.
	/// </summary>
	public SkillProfile buffSkill{get;private set;}
	public string bossName{get;private set;}

	/// <summary>
	/// Panels whose startingRenderQueue is lowered by 2000 during the victory sequence. queues
	/// keeps their originals by index, so this list must not change between lowering and restoring.
	/// </summary>
	public List<UIPanel> pnls = new List<UIPanel>();
	private List<int> queues = new List<int>();

	public Transform collectLocation;
	public Transform leftLocation;
	public Transform rightLocation;
	public Transform rightLocationBoss;

	public BattleMenu battleMenu;
	public BaseMenu baseMenu;

	private RoleAnimInRoom leftAnim;
	private RoleAnimInRoom rightAnim;
	private GameObject leftGo;
	private GameObject rightGo;

	private bool isBossBattle;

	private RoleProfile leftProfile;
	private RoleProfile rightProfile;

	private Transform leftHudTextLocation;
	private Transform rightHudTextLocation;
	private Transform leftMoveTargetLocation;
	private Transform rightMoveTargetLocation;

	/// <summary>
	/// Set only in boss fights where the monster has at least one auto skill. Its val is the turn
	/// interval checked in BeginMove.
	/// </summary>
	private StringPairInt bossAutoSkill;
	private SkillProfile bossSkillProfile;

	/// <summary>
	/// Kept from BeginMove so EndAttack knows whether the attacker has to walk back before End.
	/// </summary>
	private bool moveForward;

	/// <summary>
	/// Damage text built by CalculateHUDText before each attack and shown on every "combo" event.
	/// It stays empty for buff skills.
	/// </summary>
	private string tmpText=string.Empty;
	private Color tmpColor=Color.red;

	/// <summary>
	/// CalculateHUDText resets this to true and punchTime to .7 before each attack, so the initial
	/// .15 lasts only until the first attack.
	/// </summary>
	private bool applyPunch=true;
	private float punchTime=.15f;

	private GlobalManager gMgr;
	private UserManager uMgr;

	private Shader textShader;
	private Shader nguiShader;

	private Role leftR;
	private Role rightR;

	/// <summary>
	/// True on monster turns, when the player is the one being hit, so HandleEvents puts the text
	/// and punch on the left side.
	/// </summary>
	private bool isPlayerPivot;

	void OnDestroy()
	{
		leftR = null;
		rightR = null;
		leftAnim=null;
		rightAnim=null;
		buffSkill = null;
		leftGo=null;
		rightGo=null;
		leftProfile=null;
		rightProfile=null;
		leftHudTextLocation=null;
		rightHudTextLocation=null;
		leftMoveTargetLocation=null;
		rightMoveTargetLocation=null;
		bossAutoSkill=null;
		bossSkillProfile=null;
		textShader=null;
		nguiShader=null;
	}

	/// <summary>
	/// The shaders are always looked up. Without a GlobalManager the method stops before it resets
	/// battleTurns and reads the current map part's boss name, which End compares against.
	/// </summary>
	void Awake()
	{
		Register();

		textShader=Shader.Find("GUI/Text Shader");
		nguiShader=Shader.Find("Unlit/Transparent Colored");

		gMgr=GlobalManager.Instance;
		uMgr=UserManager.Instance;

		if(gMgr==null)
		{
			return;
		}

		battleTurns=0;

		bossName=gMgr.GetMapPart().bossName;
	}

	/// <summary>
	/// Flashes the hit character twice: 0.1 s on the text shader, then 0.15 s back on the normal
	/// one, about half a second in all. The null checks after each wait stop the loop if the
	/// character was destroyed in the meantime.
	/// </summary>
	IEnumerator TweenShader(RoleAnimInRoom anim)
	{
		if(anim!=null)
		{
			int turns=2;
			while(turns>0)
			{
				turns=turns-1;

				if(anim==null)
				{
					break;
				}
				
				SetAnimShader(anim,textShader);

				yield return new WaitForSeconds(.1f);

				if(anim==null)
				{
					break;
				}

				SetAnimShader(anim,nguiShader);

				yield return new WaitForSeconds(.15f);
			}
		}
		else
		{
			Debug.LogWarning("hehe");
		}
	}

	/// <summary>
	/// Sets the shader on both the shared materials and the per-renderer materials. In Unity,
	/// shared materials are assets used by other renderers too, and reading materials or material
	/// makes instance copies.
	/// </summary>
	void SetAnimShader(RoleAnimInRoom anim,Shader sd)
	{
		Material[] shared=anim.skeletonAnim.renderer.sharedMaterials;
		for(int i=0,max=shared.Length;i<max;i++)
		{
			if(shared[i]!=null)
			{
				shared[i].shader=sd;
			}
		}

		Material[] materials=anim.skeletonAnim.renderer.materials;
		for(int i=0,max=materials.Length;i<max;i++)
		{
			if(materials[i]!=null)
			{
				materials[i].shader=sd;
			}
		}

		Material sharedMaterial=anim.skeletonAnim.renderer.sharedMaterial;
		if(sharedMaterial!=null)
		{
			sharedMaterial.shader=sd;
		}

		Material material=anim.skeletonAnim.renderer.material;
		if(material!=null)
		{
			material.shader=sd;
		}
	}

	public void SetOnFinished(Callback<bool> callback)
	{
		onFinished = callback;
	}

	/// <summary>
	/// Set after a win that clears the stage. Nothing in this class reads it or clears it.
	/// </summary>
	public static bool openStageMenu=false;

	/// <summary>
	/// Resets per-battle state and loads both profiles, then does all visual setup after the
	/// fade-in. That setup refreshes the panels, spawns the prefabs (a boss under
	/// rightLocationBoss), looks up the pivots and reads the boss auto skill. After the fade-out,
	/// buttons are generated and state becomes HandleInput once they exist. If the role prefab or
	/// the monster profile is missing, nothing starts and an error is logged.
	/// </summary>
	public void BeginInRoom(MonsterProfile monsterPf)
	{
		// Each battle starts at full power. The player's plain attack is scaled by this colour in
		// CalculateHUDText and EndAttack.
		PowerButton.colorWeakness=PowerButton.Green;
		battleTurns=0;
		buffSkill=null;

		isBossBattle=monsterPf.isBoss;

		turn=BattleTurn.Player;
		state=BattleState.Begin;

		leftProfile=uMgr.GetRoleProfile();
		leftR=uMgr.GetRoleInDB();
		GameObject leftPrefab=gMgr.GetRolePrefabInRoom(leftR.key);

		rightR=uMgr.GetMonsterInDB(monsterPf.monsterKey);

		if(leftPrefab!=null)
		{
			rightProfile=uMgr.CloneMonsterProfileInDB(monsterPf.monsterKey);
			if(rightProfile!=null)
			{
				FadeInOut fader=MonoSingleton<FadeInOut>.Instance;
				fader.onFadeInEnd=()=>{
					battleMenu.UpdateSkills();
					battleMenu.UpdateSkillBtnIcon();
					battleMenu.UpdateRoleLvLabel();
					battleMenu.UpdateFloorLabel();

					battleMenu.UpdateMonsterName("Lv"+rightProfile.level);
					battleMenu.rootGo.SetActive(true);
					baseMenu.goInMap.SetActive(false);

					battleMenu.healthBar.UpdateRolePanel();
					Role r=uMgr.GetMonsterInDB(monsterPf.monsterKey);
					battleMenu.healthBar.UpdateMonsterPanel(r.key,rightProfile.health);

					if(rightR!=null)
					{
						battleMenu.UpdateMonsterIcon(rightR);
					}

					leftGo=NGUITools.AddChild(leftLocation.gameObject,leftPrefab);
					GameObject rightPrefab=gMgr.monsterInRoom.GetGO(monsterPf.monsterKey);

					if(!isBossBattle)
					{
						rightGo=NGUITools.AddChild(rightLocation.gameObject,rightPrefab);
					}
					else
					{
						rightGo=NGUITools.AddChild(rightLocationBoss.gameObject,rightPrefab);
					}

					leftAnim=leftGo.GetComponentInChildren<RoleAnimInRoom>();
					rightAnim=rightGo.GetComponentInChildren<RoleAnimInRoom>();

					// pos_hudtext is where damage text appears over each side. pos_movetarget is
					// the spot the opposing attacker walks to.
					leftHudTextLocation=leftGo.transform.FindChild("pos_hudtext");
					if(leftHudTextLocation==null)
					{
						Debug.LogError("Nont Find Role's HUD Text Pivot");
					}
					
					rightHudTextLocation=rightGo.transform.FindChild("pos_hudtext");
					if(rightHudTextLocation==null)
					{
						Debug.LogError("Not Find Monster's HUD Text Pivot");
					}
					
					leftMoveTargetLocation=leftGo.transform.FindChild("pos_movetarget");
					if(leftMoveTargetLocation==null)
					{
						Debug.LogWarning("Not Find Move Target Location In Role");
					}
					
					rightMoveTargetLocation=rightGo.transform.FindChild("pos_movetarget");
					if(rightMoveTargetLocation==null)
					{
						Debug.LogWarning("Not Find Move Target Location In Monster");
					}

					Role monsterRole=uMgr.GetMonsterInDB(monsterPf.monsterKey);
					if(isBossBattle && monsterRole!=null && monsterRole.autoSkills.Count>0)
					{
						bossAutoSkill=monsterRole.autoSkills[0];
						// The interval comes from the first autoSkills entry, while the damage
						// profile comes from the first allSkills entry.
						bossSkillProfile=monsterRole.allSkills[0].profile;
					}
					else
					{
						bossAutoSkill=null;
						bossSkillProfile=null;
					}

					// Each player turn starts when the power button finishes.
					PowerButton.onFinished=new EventDelegate.Callback(BeginMove);

					fader.onFadeOutEnd=()=>{
						battleMenu.onGenerate=()=>{
							state=BattleState.HandleInput;
						};
						battleMenu.GenerateBtns();
					};

					fader.FadeOut();
				};

				fader.FadeIn();
				return;
			}
		}

		Debug.LogError("Can't Find Monster's Profile In Database");
	}

	/// <summary>
	/// Starts the attacker's approach. iTween calls BeginAttack by name on this object when the
	/// move ends, so renaming that method breaks the chain.
	/// </summary>
	void BeginMove()
	{
		state=BattleState.MoveForward;
		
		if(turn==BattleTurn.Player)
		{
			// The counter and the buff countdown run before the pass check, so a passed turn still
			// counts and still shortens the buff.
			battleTurns++;

			if(buffSkill!=null)
			{
				buffSkill.affectTurns--;
				Debug.Log(string.Format("Do Buff Turns Count, {0}",buffSkill.affectTurns));
			}

			if(noPassThisTurn)
			{
				noPassThisTurn=false;

				if(applySkillIndex<0)
				{
					moveForward=leftAnim.moveForward;
				}
				else
				{
					moveForward=leftAnim.all[applySkillIndex].moveForward;
					// Counts skill uses in user prefs, across battles.
					int skillTimes=uMgr.userPrefs.GetInt("skillTimes");
					uMgr.userPrefs.SetInt("skillTimes",skillTimes+1);
				}
				

				if(moveForward)
				{
					// The player walks to the monster's pos_movetarget in 0.3 s; the monster takes
					// 0.25 s.
					iTween.MoveTo(leftGo,iTween.Hash(
						"time",0.3f,
						"position",rightMoveTargetLocation.position,
						"easeType",iTween.EaseType.linear,
						"oncomplete","BeginAttack",
						"oncompletetarget",gameObject));
					return;
				}
				else
				{
					BeginAttack();
					return;
				}
			}
			else
			{
				// Passing skips the attack and goes straight to End, which hands the turn to the
				// monster.
				End();
				return;
			}
		}
		else
		{
			if(rightAnim==null)
			{
				moveForward=false;
				BeginAttack();
				return;
			}

			// A boss uses its auto skill only on turns where battleTurns is a positive multiple of
			// bossAutoSkill.val. With val 3, that is turns 3, 6 and 9; a val of 0 never uses it.
			if(bossAutoSkill!=null && battleTurns>0 && bossAutoSkill.val>0 && (battleTurns%bossAutoSkill.val==0))
			{
				applySkillIndex=0;
			}
			else
			{
				applySkillIndex=-1;
			}

			if(applySkillIndex<0)
			{
				moveForward=rightAnim.moveForward;
			}
			else
			{
				moveForward=rightAnim.all[applySkillIndex].moveForward;
			}
			
			if(moveForward)
			{
				iTween.MoveTo(rightGo,iTween.Hash(
					"time",0.25f,
					"position",leftMoveTargetLocation.position,
					"easeType",iTween.EaseType.linear,
					"oncomplete","BeginAttack",
					"oncompletetarget",gameObject));
			}
			else
			{
				BeginAttack();
			}

			return;
		}
	}

	/// <summary>
	/// Listens to the attacker's Spine events. Each "combo" event shows tmpText over the target,
	/// punches it sideways by its world scale and flashes it, so a multi-hit animation shows the
	/// text once per combo event. "fxSound" events play the clip named by the event's string.
	/// </summary>
	void HandleEvents(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		string evt=e.Data.Name;
		
		if(evt=="combo")
		{
			if(!string.IsNullOrEmpty(tmpText))
			{
				if(isPlayerPivot)
				{
					baseMenu.AddHUDText(leftHudTextLocation.position,tmpText,tmpColor);
					
					if(applyPunch)
					{
						// Stopping the running tweens first keeps the punch from competing with a
						// move tween on the same object.
						iTween.Stop(leftGo);
						iTween.PunchPosition(leftGo,Vector3.left*leftGo.transform.lossyScale.x,punchTime);
						
						PlayFxSound("beiji_fx");
						StartCoroutine(TweenShader(leftAnim));
					}
				}
				else
				{
					baseMenu.AddHUDText(rightHudTextLocation.position,tmpText,tmpColor);
					
					if(applyPunch)
					{
						iTween.Stop(rightGo);
						iTween.PunchPosition(rightGo,Vector3.right*rightGo.transform.lossyScale.x,punchTime);
						
						PlayFxSound("beiji_fx");
						StartCoroutine(TweenShader(rightAnim));
					}
				}
			}
			else
			{
				// Reached for buff skills, whose text stays empty.
				Debug.LogWarning(233);
			}
		}

		if(evt=="fxSound")
		{
			string effectName=e.String;
			if(!string.IsNullOrEmpty(effectName))
			{
				PlayFxSound(effectName);
			}
		}
	}

	void PlayFxSound(string sName)
	{
		AudioClip ac=gMgr.GetFxSound(sName);
		if(ac!=null)
		{
			NGUITools.PlaySound(ac);
		}
		else
		{
			Debug.LogWarning(string.Format("Not Find fxSound's Name [{0}]",sName));
		}
	}

	/// <summary>
	/// Builds the damage text before the animation plays, so it is ready for the first combo event.
	/// The skill-finished or attack-finished callback then calls EndAttack.
	/// </summary>
	void BeginAttack()
	{
		state=BattleState.ApplyAttack;

		CalculateHUDText();

		RoleAnimInRoom anim=leftAnim;
		if(turn==BattleTurn.Monster)
		{
			anim=rightAnim;
		}

		// Removing before adding keeps exactly one HandleEvents subscription, because this runs
		// every turn on the same two animation components.
		anim.RemoveEvent(HandleEvents);
		anim.AddEvent(HandleEvents);

		if(applySkillIndex>=0)
		{
			anim.onSkillFinished=new EventDelegate.Callback(EndAttack);
			anim.PlaySkill(applySkillIndex);
		}
		else
		{
			anim.onAttackFinished=new EventDelegate.Callback(EndAttack);
			anim.PlayAttack();
		}
	}

	/// <summary>
	/// Uses the same damage rules as EndAttack but only builds the text. A formula changed in one
	/// place must be changed in both.
	/// </summary>
	void CalculateHUDText()
	{
		//	计算伤害值
		tmpColor=Color.red;
		applyPunch=true;
		punchTime=.7f;

		if(!string.IsNullOrEmpty(tmpText))
		{
			tmpText=string.Empty;
		}

		if(turn==BattleTurn.Player)
		{
			isPlayerPivot=false;

			if(applySkillIndex>=0)
			{
				Role r=uMgr.GetRoleInDB();
				if(r!=null)
				{
					SkillProfile sk=r.allSkills[applySkillIndex].profile.Clone();
					int skillLvl=uMgr.GetRoleProfile().skillList[applySkillIndex].val;

					if(sk.buff==SkillBuff.None)
					{
						if(sk.attackTurns>1)
						{
							// For multi-turn skills the text shows the per-hit value, while
							// EndAttack subtracts that value times attackTurns. For example, 12
							// per hit over 3 turns shows -12 at each combo and removes 36 health.
							tmpText=string.Format("-{0}",sk.GetDamageInPerATKTurns(leftProfile,rightProfile,skillLvl));
						}
						else
						{
							tmpText=string.Format("-{0}",sk.GetDamage(leftProfile,rightProfile,skillLvl));
						}
					}
				}
			}
			else
			{
				//	正常攻击
				int leftDamage=leftProfile.damage;
				// Weakness scaling: a damage stat of 50 becomes 40 on yellow and 30 on red, and
				// stays 50 on green.
				if(PowerButton.colorWeakness==PowerButton.Yellow)
				{
					leftDamage=Mathf.RoundToInt(leftDamage * .8f);
				}
				else if(PowerButton.colorWeakness==PowerButton.Red)
				{
					leftDamage=Mathf.RoundToInt(leftDamage * .6f);
				}

				// Defence is subtracted after scaling. A negative result is raised to 1, but
				// exactly 0 stays 0: 30 against defence 45 gives 1, and 30 against 30 gives 0.
				int damage=leftDamage-rightProfile.defence;
				if(damage<0)
				{
					damage=1;
				}
				tmpText=string.Format("-{0}",damage);
			}
		}
		else
		{
			isPlayerPivot=true;

			if(applySkillIndex>=0)
			{
				// The boss skill is always evaluated at skill level 1.
				tmpText=string.Format("-{0}",bossSkillProfile.GetDamage(rightProfile,leftProfile,1));
			}
			else
			{
				int lf=leftProfile.defence;
				int rd=rightProfile.damage;

				rd=rd-lf;
				if(rd<0)
				{
					rd=1;
				}

				tmpText=string.Format("-{0}",rd);
			}
		}
	}

	/// <summary>
	/// Runs once the attack animation finishes. It applies the damage or buff, clamps health at 0,
	/// refreshes the health bar and then moves the attacker back. End is called by name when that
	/// tween completes, or directly if the attacker never moved.
	/// </summary>
	void EndAttack ()
	{
		int damage=0;

		if(turn==BattleTurn.Player)
		{
			if(applySkillIndex>=0)
			{
				Role r=uMgr.GetRoleInDB();
				if(r!=null)
				{
					SkillProfile sk=r.allSkills[applySkillIndex].profile.Clone();
					int skillLvl=uMgr.GetRoleProfile().skillList[applySkillIndex].val;

					if(sk.buff==SkillBuff.None)
					{
						//	do damage
						if(sk.attackTurns>1)
						{
							int damageValue=sk.GetDamageInPerATKTurns(leftProfile,rightProfile,skillLvl);
							int damageTurns=sk.attackTurns;
							damage=damageValue*damageTurns;
						}
						else
						{
							damage=sk.GetDamage(leftProfile,rightProfile,skillLvl);
						}

						rightProfile.health=rightProfile.health-damage;
					}
					else
					{
						//	buff self
						sk.AddBuffAffect(leftProfile,skillLvl);
						// The countdown starts on the next player turn. With affectTurns 2 it
						// reaches 1 and then 0, and End of that second following turn removes the
						// buff.
						buffSkill=sk.Clone();
						buffSkill.level=skillLvl;

						// buff_token is an optional child of the role prefab that marks an active
						// buff.
						Transform buffToken=leftGo.transform.FindChild("buff_token");
						if(buffToken!=null)
						{
							buffToken.gameObject.SetActive(true);
						}
					}
				}
			}
			else
			{
				int leftDamage=leftProfile.damage;
				
				if(PowerButton.colorWeakness==PowerButton.Yellow)
				{
					leftDamage=Mathf.RoundToInt(leftDamage * .8f);
				}
				else if(PowerButton.colorWeakness==PowerButton.Red)
				{
					leftDamage=Mathf.RoundToInt(leftDamage * .6f);
				}

				damage=leftDamage-rightProfile.defence;
				if(damage<0)
				{
					damage=1;
				}

				rightProfile.health=rightProfile.health-damage;
			}

			if(rightProfile.health<0)
			{
				rightProfile.health=0;
			}
			
			battleMenu.healthBar.UpdateMonsterPanel(rightR.key,rightProfile.health);

			state=BattleState.MoveBack;
			
			if(moveForward)
			{
				iTween.MoveTo(leftGo,iTween.Hash(
					"time",0.3f,
					"position",leftLocation.position,
					"easeType",iTween.EaseType.linear,
					"oncomplete","End",
					"oncompletetarget",gameObject));
			}
			else
			{
				End();
			}
		}
		else
		{
			if(applySkillIndex>=0)
			{
				damage=bossSkillProfile.GetDamage(rightProfile,leftProfile,1);
			}
			else
			{
				int lf=leftProfile.defence;
				int rd=rightProfile.damage;

				damage=rd-lf;
				if(damage<0)
				{
					damage=1;
				}
			}

			leftProfile.health=leftProfile.health-damage;

			if(leftProfile.health<0)
			{
				leftProfile.health=0;
			}

			battleMenu.healthBar.UpdateRolePanel();

			state=BattleState.MoveBack;

			if(moveForward)
			{
				// The monster returns to whichever anchor it was spawned under.
				iTween.MoveTo(rightGo,iTween.Hash(
					"time",0.25f,
					"position",isBossBattle?rightLocationBoss.position:rightLocation.position,
					"easeType",iTween.EaseType.linear,
					"oncomplete","End",
					"oncompletetarget",gameObject));
			}
			else
			{
				End();
			}
		}
	}

	/// <summary>
	/// Closes a turn. Only the defender's health can have dropped, so a player turn checks the
	/// monster and a monster turn checks the player. If neither died, the turn flips.
	/// </summary>
	void End()
	{
		applySkillIndex=-1;

		state=BattleState.End;
		FadeInOut fader=MonoSingleton<FadeInOut>.Instance;

		if(turn==BattleTurn.Player)
		{
			//	每次在玩家回合结束时倒数
			if(buffSkill!=null && buffSkill.affectTurns<=0)
			{
				//	消除自身效果
				buffSkill.RemoveBuffAffect();
				buffSkill=null;

				Transform buffToken=leftGo.transform.FindChild("buff_token");
				if(buffToken!=null)
				{
					buffToken.gameObject.SetActive(false);
				}

				Debug.Log("Clean Buff");
			}

			if(rightProfile.health<=0)
			{
				//	开始模拟胜利
				queues.Clear();
				for(int i=0,max=pnls.Count;i<max;i++)
				{
					queues.Add(pnls[i].startingRenderQueue);
					pnls[i].startingRenderQueue-=2000;
				}

				// The win is processed half a second after the killing blow; the loss path waits a
				// full second.
				Aho.YieldSeconds(this,.5f,new EventDelegate.Callback(()=>{
					// The stage counts as cleared only when the defeated monster's key equals the
					// boss name read in Awake. The userPrefs entry under that name records it.
					if(rightR.key==bossName)
					{
						//	set stage clear
						BattleResult.stageClear=true;
						MonoSingleton<UserManager>.Instance.userPrefs.SetInt(bossName,1);

						// Each listed boss key reports its own achievement at 100 and stores a
						// local PlayerPrefs flag. Other keys report nothing.
						switch(bossName)
						{
						case "mingbing3":
							PlayGameHandler.GetInstance.ReportProgress("ACHIEVEMENT_ID_BOSS_1",100);
							if(!PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_1"))
							{
								PlayerPrefs.SetInt("ACHIEVEMENT_ID_BOSS_1",1);
							}
							break;
						case "tulong":
							PlayGameHandler.GetInstance.ReportProgress("ACHIEVEMENT_ID_BOSS_2",100);
							if(!PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_2"))
							{
								PlayerPrefs.SetInt("ACHIEVEMENT_ID_BOSS_2",1);
							}
							break;
						case "huolong":
							PlayGameHandler.GetInstance.ReportProgress("ACHIEVEMENT_ID_BOSS_3",100);
							if(!PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_3"))
							{
								PlayerPrefs.SetInt("ACHIEVEMENT_ID_BOSS_3",1);
							}
							break;
						case "binglong":
							PlayGameHandler.GetInstance.ReportProgress("ACHIEVEMENT_ID_BOSS_4",100);
							if(!PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_4"))
							{
								PlayerPrefs.SetInt("ACHIEVEMENT_ID_BOSS_4",1);
							}
							break;
						case "dulong":
							PlayGameHandler.GetInstance.ReportProgress("ACHIEVEMENT_ID_BOSS_5",100);
							if(!PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_5"))
							{
								PlayerPrefs.SetInt("ACHIEVEMENT_ID_BOSS_5",1);
							}
							break;
						case "jinlong":
							PlayGameHandler.GetInstance.ReportProgress("ACHIEVEMENT_ID_BOSS_6",100);
							if(!PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_6"))
							{
								PlayerPrefs.SetInt("ACHIEVEMENT_ID_BOSS_6",1);
							}
							break;
						case "leilong":
							PlayGameHandler.GetInstance.ReportProgress("ACHIEVEMENT_ID_BOSS_7",100);
							if(!PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_7"))
							{
								PlayerPrefs.SetInt("ACHIEVEMENT_ID_BOSS_7",1);
							}
							break;
						}
					}

					// BattleResult.stageClear is static, so this reads whatever value it holds
					// here, not only one set just above.
					if(BattleResult.stageClear)
					{
						openStageMenu=true;
					}

					//	player win
					int winGlod=rightProfile.buy*UserManager.Instance.GetGlodAwardRank();
					int winExp=rightProfile.experience*UserManager.Instance.GetExpAwardRank();
					
					RoleProfile roleProfile=uMgr.GetRoleProfile();
					// Level is read before and after UpdateExp to count the levels gained; 4 then
					// 6 gives lvUped 2.
					int lastLv=roleProfile.level;
					
					uMgr.UpdateGlod(winGlod);
					uMgr.UpdateExp(winExp);
					BattleResult.isWiner=true;
					BattleResult.glodUped=winGlod;
					BattleResult.expUped=winExp;
					BattleResult.lvUped=roleProfile.level-lastLv;

					// Only the level reached after this win is checked, so going from 9 to 11 sets
					// no level-10 key.
					switch(roleProfile.level)
					{
					case 5:
						if(!PlayerPrefs.HasKey("ACHIEVEMENT_ID_LEVEL_5"))
						{
							PlayerPrefs.SetInt("ACHIEVEMENT_ID_LEVEL_5",1);
						}
						break;
					case 10:
						if(!PlayerPrefs.HasKey("ACHIEVEMENT_ID_LEVEL_10"))
						{
							PlayerPrefs.SetInt("ACHIEVEMENT_ID_LEVEL_10",1);
						}
						break;
					case 20:
						if(!PlayerPrefs.HasKey("ACHIEVEMENT_ID_LEVEL_20"))
						{
							PlayerPrefs.SetInt("ACHIEVEMENT_ID_LEVEL_20",1);
						}
						break;
					case 50:
						if(!PlayerPrefs.HasKey("ACHIEVEMENT_ID_LEVEL_50"))
						{
							PlayerPrefs.SetInt("ACHIEVEMENT_ID_LEVEL_50",1);
						}
						break;
					case 70:
						if(!PlayerPrefs.HasKey("ACHIEVEMENT_ID_LEVEL_70"))
						{
							PlayerPrefs.SetInt("ACHIEVEMENT_ID_LEVEL_70",1);
						}
						break;
					case 100:
						if(!PlayerPrefs.HasKey("ACHIEVEMENT_ID_LEVEL_100"))
						{
							PlayerPrefs.SetInt("ACHIEVEMENT_ID_LEVEL_100",1);
						}
						break;
					}
					
					//	升级
					if(BattleResult.lvUped>0)
					{
						UserManager.Instance.ResetHealth();
					}
					
					// Shaders are reset before the characters are destroyed so the shared
					// materials are not left on the flash shader.
					if(leftGo!=null)
					{
						SetAnimShader(leftAnim,nguiShader);

						Destroy(leftGo);
					}
					
					if(rightGo!=null)
					{
						SetAnimShader(rightAnim,nguiShader);

						Destroy(rightGo);
					}

					WinerTip winTip=baseMenu.winerTip;
					// Accepting the open tip registers a close handler and then closes the tip.
					// That handler fades in, restores the render queues, hides the battle UI and,
					// after the fade-out, reports the win through onFinished(true). It clears
					// itself so it runs only once.
					winTip.Open(true).onAccept=()=>{
						winTip.onFinished=()=>{
							fader.onFadeInEnd=()=>{
								for(int i=0,max=pnls.Count;i<max;i++)
								{
									pnls[i].startingRenderQueue=queues[i];
								}

								Hide();

								fader.onFadeOutEnd=()=>{
									if(onFinished!=null)
									{
										onFinished(true);
									}
								};

								fader.FadeOut();
							};

							fader.FadeIn();

							winTip.onFinished=null;
						};

						winTip.Open(false);
					};
					PlayFxSound("shengli_fx");
				}));

				return;
			}
			else
			{
				//	继续战斗
			}
		}
		else
		{
			//	左侧死亡,玩家战败
			if(leftProfile.health<=0)
			{
				//	开始模拟失败
				Aho.YieldSeconds(this,1,new EventDelegate.Callback(()=>{
					// The characters are removed and the loser tip is shown. Accepting it fades
					// back to the map and reports onFinished(false). Render queues were never
					// lowered on this path, so nothing is restored.
					if(leftGo!=null)
					{
						SetAnimShader(leftAnim,nguiShader);

						Destroy(leftGo);
					}
					
					if(rightGo!=null)
					{
						SetAnimShader(rightAnim,nguiShader);

						Destroy(rightGo);
					}

					LoserTip loserTip=baseMenu.loserTip;
					loserTip.Open(true).onAccept=()=>{
						loserTip.Open(false);

						fader.onFadeInEnd=()=>{
							Hide();

							fader.onFadeOutEnd=()=>{
								if(onFinished!=null)
								{
									onFinished(false);
								}
							};

							fader.FadeOut();
						};

						fader.FadeIn();
					};

					PlayFxSound("shibai_fx");
				}));

				return;
			}
		}

		turn=turn==BattleTurn.Player?BattleTurn.Monster:BattleTurn.Player;

		if(turn==BattleTurn.Player)
		{
			// A new player turn waits for generated buttons, while a monster turn starts at once.
			battleMenu.GenerateBtns();
		}
		else
		{
			BeginMove();
		}
	}

	/// <summary>
	/// Swaps the battle UI for the map UI, refreshes the role panel and forces a garbage collection
	/// while the screen is faded.
	/// </summary>
	void Hide()
	{
		battleMenu.rootGo.SetActive(false);
		baseMenu.goInMap.SetActive(true);
		baseMenu.UpdateRolePanel();

		System.GC.Collect();
	}
}
