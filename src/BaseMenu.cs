using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The story map's HUD: the hero panel, the map buttons, the tips and prompts, the tap marker,
/// floating damage numbers, the way back to the main menu and the music swap between map and
/// battle.
/// </summary>
public class BaseMenu : MonoBehaviour
{
    /// <summary>
    /// The map HUD, hidden during a room battle.
    /// </summary>
    public GameObject goInMap;

    public GenericTip genericTip;
    /// <summary>
    /// Holds a BattleTip.
    /// </summary>
    public GenericTip battleTip;
    public WinerTip winerTip;
    public LoserTip loserTip;

    public UISelectTiper selectTiper;
    public HUDTextExample hudText;

    /// <summary>
    /// The map buttons SetBtnsActive locks and unlocks.
    /// </summary>
    public List<GameObject> btns = new List<GameObject>();

    // Map buttons: the hero's role menu and the way back to the main menu.
    public GameObject btnRole;
    public GameObject btnMainMenu;
    public RoleMenu roleMenu;

    // Hero panel
    public UILabel labLv;
    public UILabel labHp;
    public UILabel labAtk;
    public UILabel labDef;
    public UILabel labExp;
    public UILabel labGlod;
    public UILabel labDiamond;
    public UILabel labBlueKey;
    public UILabel labYellowKey;
    public UILabel labRedKey;

    public AudioClip battleBGM;

    private static BaseMenu instance;
    private bool loading;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    IEnumerator Start()
    {
        // The map waits while the role menu is open; its back button (beside RoleMenu's own
        // handler) gives the map back with the hero panel refreshed.
        UIEventListener.Get(btnRole).onClick = (go) =>
        {
            MonoSingleton<GameController>.Instance.enabled = false;
            SetBtnsActive(false);
            UIMenu.current = roleMenu;
            roleMenu.Open(true);
        };
        UIEventListener.Get(roleMenu.btnBack).onClick += (go) =>
        {
            UIMenu.current = null;
            UpdateRolePanel();
            SetBtnsActive(true);
            MonoSingleton<GameController>.Instance.enabled = true;
        };
        UIEventListener.Get(btnMainMenu).onClick = (go) =>
        {
            MonoSingleton<GameController>.Instance.enabled = false;
            LoadToMainMenu();
        };

        // The map manager hands the role database to UserManager in its own Start.
        yield return null;
        while (MonoSingleton<UserManager>.Instance == null || MonoSingleton<UserManager>.Instance.roleMgr == null)
        {
            yield return null;
        }
        UpdateRolePanel();
    }

    public void SelectTips(Vector3 worldPos, bool moveable)
    {
        if (selectTiper != null)
        {
            selectTiper.Select(worldPos, moveable);
        }
    }

    public void SetBtnsActive(bool active)
    {
        for (int i = 0, imax = btns.Count; i < imax; i++)
        {
            if (btns[i] == null)
            {
                continue;
            }
            if (active)
            {
                PauseHelper.Resmue(btns[i]);
            }
            else
            {
                PauseHelper.Pause(btns[i]);
            }
        }
    }

    /// <summary>
    /// Recomputes attack and defence (equipment and gems), then fills the hero panel.
    /// </summary>
    public void UpdateRolePanel()
    {
        UserManager userMgr = MonoSingleton<UserManager>.Instance;
        if (userMgr == null)
        {
            return;
        }
        userMgr.UpdateRoleDamageAndDefence();

        SetText(labLv, userMgr.GetLv().ToString());
        SetText(labHp, userMgr.GetHealth() + "/" + userMgr.GetMaxHealth());
        SetText(labAtk, userMgr.GetDamage().ToString());
        SetText(labDef, userMgr.GetDefence().ToString());
        SetText(labExp, userMgr.GetExp() + "/" + userMgr.GetExpInDB());
        SetText(labGlod, userMgr.UpdateGlod(0).ToString());
        SetText(labDiamond, userMgr.UpdateDiamond(0).ToString());
        SetText(labBlueKey, userMgr.GetItemNumber(Def.LanYaoShi).ToString());
        SetText(labYellowKey, userMgr.GetItemNumber(Def.HuangYaoShi).ToString());
        SetText(labRedKey, userMgr.GetItemNumber(Def.HongYaoShi).ToString());
    }

    static void SetText(UILabel label, string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }

    /// <summary>
    /// Floating text at a world position, e.g. damage numbers in battle.
    /// </summary>
    public void AddHUDText(Vector3 worldPos, string text, Color color)
    {
        if (hudText == null)
        {
            return;
        }
        hudText.transform.position = worldPos;
        hudText.Add(text, color);
    }

    /// <summary>
    /// Fades to black, then goes to the main menu through the loading scene.
    /// </summary>
    public void LoadToMainMenu()
    {
        if (loading)
        {
            return;
        }
        loading = true;
        SetBtnsActive(false);
        FadeInOut fader = MonoSingleton<FadeInOut>.Instance;
        if (fader == null)
        {
            UILoading.LoadLevel(SceneType.MainMenu);
            return;
        }
        fader.onFadeInEnd = () =>
        {
            UILoading.LoadLevel(SceneType.MainMenu);
        };
        fader.FadeIn();
    }

    public static void PlayBGMInMap()
    {
        if (GlobalManager.loadToPlay != null)
        {
            PlayBGM(GlobalManager.loadToPlay.mapBGM);
        }
    }

    public static void PlayBattleBGM()
    {
        if (instance != null)
        {
            PlayBGM(instance.battleBGM);
        }
    }

    /// <summary>
    /// Puts clip on the "BGM" source and plays it, unless music is off.
    /// </summary>
    static void PlayBGM(AudioClip clip)
    {
        if (!GlobalManager.playBgm || clip == null)
        {
            return;
        }
        GameObject g = GameObject.FindWithTag("BGM");
        if (g == null)
        {
            return;
        }
        AudioSource audioSource = g.GetComponent<AudioSource>();
        if (audioSource != null && audioSource.clip != clip)
        {
            audioSource.clip = clip;
            audioSource.Play();
        }
    }
}
