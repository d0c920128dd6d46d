/*
 * Runs the main menu screen. On awake it hands scene-placed managers to the shared UserManager and
 * GlobalManager, fades the camera in, finds the child submenus and binds each button's click. The
 * buttons stay paused until the fade-in completes and calls OnResume. Start then waits for the
 * user manager and enables btnGM once MoreAppHandler has its cache. It opens the stage menu
 * directly when BattleController.openStageMenu is set. The currency labels follow callbacks
 * registered on UserManager, which OnDestroy clears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenu : UIMenu 
{
	public GameObject btnCharacter;
	public GameObject btnStage;
	public GameObject btnMission;
	public GameObject btnShop;

	public GameObject btnGlod;
	public GameObject btnDiamond;

	public GameObject btnXuzhang;
	public GameObject btnJDMS;

	public GameObject btnGameCenter;
	public GameObject btnGM;
	public GameObject btnSetting;
	public GameObject btnHelp;

	public UILabel labGlod;
	public UILabel labDiamond;

    public EquipmentManager equipmentMgr;
    public RoleManager roleMgr;
    public RolePrefabs roleInRoom;

	private RoleMenu epMenu;
	private StageMenu stageMenu;
	private MissionMenu missionMenu;
	private ShopMenu shopMenu;
	private GlodShop glodShop;
	private DiamondShop diamondShop;
    private UpdateTiper updateTip;
	private SettingMenu settingMenu;
	private HelpMenu hMenu;

	private UserManager userMgr;
	private GlobalManager gMgr;
	private GameObject texFader;
	private GenericTip tip;
	/// <summary>
	/// Stops Escape from opening a second quit tip while one is shown; it resets only after a
	/// cancelled tip finishes closing.
	/// </summary>
	private bool showQuitTip;
    public static bool chkVer = false;

	/// <summary>
	/// Moves every menu button to the paused layer. This runs on awake, on close, before a scene
	/// load and while the quit tip is up.
	/// </summary>
	public override void OnPause ()
	{
		PauseHelper.Pause(btnCharacter);
		PauseHelper.Pause(btnStage);
		PauseHelper.Pause(btnMission);
		PauseHelper.Pause(btnShop);

		PauseHelper.Pause(btnGlod);
		PauseHelper.Pause(btnDiamond);

		PauseHelper.Pause(btnXuzhang);
		PauseHelper.Pause(btnJDMS);
		PauseHelper.Pause(btnGameCenter);
		PauseHelper.Pause(btnGM);
		PauseHelper.Pause(btnSetting);
		PauseHelper.Pause(btnHelp);
    }

	public override void OnResume ()
	{
        // While the battle flag is set, the buttons stay paused and the flag is cleared, so only
        // this one resume is skipped; Start reads the same flag to open the stage menu.
        if (!BattleController.openStageMenu)
        {
            PauseHelper.Resmue(btnCharacter);
            PauseHelper.Resmue(btnStage);
            PauseHelper.Resmue(btnMission);
            PauseHelper.Resmue(btnShop);
 
            PauseHelper.Resmue(btnGlod);
            PauseHelper.Resmue(btnDiamond);

            PauseHelper.Resmue(btnXuzhang);
            PauseHelper.Resmue(btnJDMS);
            PauseHelper.Resmue(btnGameCenter);
            PauseHelper.Resmue(btnGM);
            PauseHelper.Resmue(btnSetting);
            PauseHelper.Resmue(btnHelp);
        }
        else
        {
            BattleController.openStageMenu = false;            
        }

		// OnResume is also the fade-in's completion callback, so the fade texture is hidden here
		// once the fade ends.
		if(texFader != null)
			texFader.SetActive(false);
	}

	protected override void OnOpen ()
	{
        base.OnOpen();
		OnResume();
	}

	protected override void OnClose ()
	{
		base.OnClose();
		OnPause();

        // Indices 1 and 2 are read, so lockingStates needs at least three entries or indexing
        // throws.
        List<int> locks = MonoSingleton<UserManager>.Instance.profile.lockingStates;

        // Starts at 1 and adds one for each of locks[1] and locks[2] above zero. For example,
        // locks[1]=3 and locks[2]=0 give 2 and report STAGE2; both positive give 3 and report only
        // STAGE3.
        int unLCT = 1;
        if (locks[1] > 0)
            unLCT++;
        if (locks[2] > 0)
            unLCT++;

        if (unLCT > 2)
        {
            PlayGameHandler.GetInstance.ReportProgress("YOUR_ACHIEVEMENT_ID_STAGE3", 100.0f);
            // Progress is reported on every close, but the PlayerPrefs key is written only the
            // first time.
            if (!PlayerPrefs.HasKey("YOUR_ACHIEVEMENT_ID_STAGE3"))
                PlayerPrefs.SetInt("YOUR_ACHIEVEMENT_ID_STAGE3", 1);
        }
        else if (unLCT > 1)
        {
            PlayGameHandler.GetInstance.ReportProgress("YOUR_ACHIEVEMENT_ID_STAGE2", 100.0f);
            if (!PlayerPrefs.HasKey("YOUR_ACHIEVEMENT_ID_STAGE2"))
                PlayerPrefs.SetInt("YOUR_ACHIEVEMENT_ID_STAGE2", 1);
        }
    }

    IEnumerator ChkMoreAppBtnEnable()
    {
        // Yielding a non-null value waits one frame, so this polls once per frame until the cache
        // is ready.
        while (!MoreAppHandler.cacheOK)
            yield return 1;

        btnGM.SetActive(true);
    }

	protected override void OnAwake ()
	{
		gMgr = MonoSingleton<GlobalManager>.Instance;
		userMgr = MonoSingleton<UserManager>.Instance;
		tip = GetComponent<GenericTip>();

        // Without a GlobalManager, nothing below runs: no buttons are bound, no fade runs and no
        // submenus are found.
        if (gMgr == null)
        {
            Debug.LogWarning(233);
            return;
        }

		// Hash is called after the manager is assigned; OnDestroy clears these references.
		if (equipmentMgr != null)
		{
			userMgr.equipMgr = equipmentMgr;
			userMgr.equipMgr.Hash();
		}
        if (roleMgr != null)
        {
            userMgr.roleMgr = roleMgr;
            userMgr.roleMgr.Hash();
        }
		if(roleInRoom != null)
		{
			gMgr.rolePrefabsInRoom = roleInRoom;
		}
        MonoSingleton<GlobalManager>.Instance.EnableBGM(GlobalManager.playBgm);
        gMgr.EnableBGM(GlobalManager.playBgm);
		userMgr = MonoSingleton<UserManager>.Instance;
		userMgr.ResetHealth();
		// Fades from fully covered over 0.33 seconds, then iTween calls OnResume on this object by
		// name. This lets the OnPause below keep the buttons paused until the fade ends.
		texFader = iTween.CameraFadeAdd();
		iTween.CameraFadeFrom(iTween.Hash("time", 0.33f, "amount", 1f, "oncomplete", "OnResume", "oncompletetarget", gameObject));
		OnPause();

      

		// Makes this the current menu so the Escape check in Update applies.
		UIMenu.current = this;
		openState = OpenState.Opened;

		// A submenu missing from the children leaves its field null, and that null is later passed
		// to ToMenu.
		glodShop = GetComponentInChildren<GlodShop>();
		diamondShop = GetComponentInChildren<DiamondShop>();
		epMenu = GetComponentInChildren<RoleMenu>();
		stageMenu = GetComponentInChildren<StageMenu>();
		missionMenu = GetComponentInChildren<MissionMenu>();
		shopMenu = GetComponentInChildren<ShopMenu>();
		updateTip = GetComponentInChildren<UpdateTiper>();
		settingMenu = GetComponentInChildren<SettingMenu>();
		hMenu = GetComponentInChildren<HelpMenu>();

		// Both play buttons set a map part, pause the buttons and fade out into the story scene.
		UIEventListener.Get(btnXuzhang).onClick = delegate(GameObject go) 
		{
			MonoSingleton<GlobalManager>.Instance.SetMapPart(0);
			this.OnPause();
			this.LoadToPlayLv();
		};

		UIEventListener.Get(btnJDMS).onClick = delegate(GameObject go) 
		{
			MonoSingleton<GlobalManager>.Instance.SetMapPart(7);
			this.OnPause();

			this.LoadToPlayLv();
		};

		UIEventListener.Get(btnCharacter).onClick = delegate(GameObject go) 
		{
			this.ToMenu(epMenu);
		};

		UIEventListener.Get(btnStage).onClick = delegate(GameObject go) 
		{
			this.ToMenu(stageMenu);
		};

		UIEventListener.Get(btnMission).onClick = delegate(GameObject go) 
		{
			this.ToMenu(missionMenu);
		};

		UIEventListener.Get(btnShop).onClick = delegate(GameObject go) 
		{
			this.ToMenu(shopMenu);
		};

		UIEventListener.Get(btnGlod).onClick = delegate(GameObject go) 
		{
			this.ToMenu(glodShop);
		};

		UIEventListener.Get(btnDiamond).onClick = delegate(GameObject go) 
		{
			this.ToMenu(diamondShop);
		};

		UIEventListener.Get(btnSetting).onClick = delegate(GameObject go) 
		{
			this.ToMenu(settingMenu);
		};

		UIEventListener.Get(btnHelp).onClick = delegate(GameObject go) 
		{
			this.ToMenu(hMenu);
		};

		// UserManager invokes these when currency changes; the calls below show the starting
		// values.
		userMgr.onUpdateGlod = UpdateGlodLabel;
		userMgr.onUpdateDiamond = UpdateDiamondLabel;

		UpdateGlodLabel();
		UpdateDiamondLabel();

		UIEventListener.Get(btnGM).onClick = delegate(GameObject go) 
		{
			gMgr.moreAppHandler.ShowMoreApps();
		};

		UIEventListener.Get(btnGameCenter).onClick = delegate(GameObject go) 
		{
			PlayGameHandler.GetInstance.ShowLeaderboardOrInit();
		};
	}

    IEnumerator VerCheck()
    {
        yield return 1;
    }

    /// <summary>
    /// Waits one frame, then every frame while userMgr is still null.
    /// </summary>
    IEnumerator Start()
    {
        yield return 1;
        while (userMgr == null)
            yield return 1;

        StartCoroutine(VerCheck());

        StartCoroutine(ChkMoreAppBtnEnable());
        if (BattleController.openStageMenu)
        {
            ToMenu(stageMenu);
        }
    }

	/// <summary>
	/// Recreates or reshows the fade texture, fades to fully covered over 0.33 seconds, then iTween
	/// calls LoadLv by its name string.
	/// </summary>
	public void LoadToPlayLv()
	{
		if(texFader == null)
			texFader = iTween.CameraFadeAdd();
		if(!texFader.activeSelf)
			texFader.SetActive(true);
    	iTween.CameraFadeTo(iTween.Hash("time", 0.33f, "amount", 1f, "oncomplete", "LoadLv",
	    	"oncompletetarget", gameObject)); 
	}

	private void LoadLv()
	{
        // Called only through iTween's string callback, so renaming it breaks the scene load.
        UILoading.LoadLevel(SceneType.StoryMode);	
		if(texFader != null)
			texFader.SetActive(false);
	}

	void UpdateGlodLabel()
	{
		NGUITools2.SetLabelText(labGlod, userMgr.profile.glod.ToString());
	}

	void UpdateDiamondLabel()
	{
		NGUITools2.SetLabelText(labDiamond, userMgr.profile.diamond.ToString());
	}

	void Update()
	{
		// Escape counts only while this is the current menu and no quit tip is showing; the
		// buttons are paused behind the tip.
		if(tip != null && !showQuitTip && Input.GetKeyDown(KeyCode.Escape)
		   && (UIMenu.current == this))
		{
			showQuitTip = true;
			OnPause();
			tip.SetType(Localization.Get("k596"), Localization.Get("k662"), GenericTip.TipType.CancelOrAccept);
			tip.onAccept = delegate
			{
				Application.Quit();
			};
			// The flag resets and the buttons resume only when the close finishes, so Escape
			// during the close animation does nothing.
			tip.onCancel = delegate
			{
				tip.Open(false).onCloseFinished = delegate {
					showQuitTip = false;
					OnResume();
				};
			};
			tip.Open(true);
		}
	}

	void OnDestroy()
	{
		// Detaches the callbacks and scene references so the shared managers stop pointing at this
		// scene's destroyed objects.
		if(userMgr != null)
		{
			userMgr.onUpdateGlod = null;
			userMgr.onUpdateDiamond = null;
			userMgr.equipMgr = null;
			userMgr.roleMgr = null;

			gMgr.rolePrefabsInRoom = null;
		}
	}
}
