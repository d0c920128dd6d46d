/*
 * Drives the in-map status panel: it shows the hero's numbers from the GameController2 on the same
 * object and wires the shop, title, shoe and book buttons. Each button handler first checks that
 * the controller exists and is enabled and that the mover is still. It then pauses all four
 * buttons, disables the controller and opens its menu. The menu's back callback resumes the
 * buttons and re-enables the controller, so a second menu cannot open while one is up. Start fades
 * the map in and plays the map music taken from GlobalManager.loadToPlay.
 */
using UnityEngine;

public class UIRoleStatus : MonoBehaviour
{
    public UILabel labLv;
    public UILabel labHp;
    public UILabel labAtk;
    public UILabel labDef;
    public UILabel labExp;
    public UILabel labGlod;
    public UILabel labRedKey;
    public UILabel labBlueKey;
    public UILabel labYellowKey;
    public UILabel labDiamond;
    public UILabel labFloor;

    public UISprite spShoe;
    public UISprite spBook;

    public GameObject btnShoe;
    public GameObject btnBook;
    public GameObject btnShop;
    public GameObject btnTitle;

    public string activeShoeSpName;
    public string activeBookSpName;

    /// <summary>
    /// Menu and controller components that Awake caches from this same GameObject; only g2 is
    /// checked for null by the handlers.
    /// </summary>
    GameController2 g2;
    TransmitMenu tMenu;
    BookMenu bMenu;
    GenericTip tip;
    ShopMenu2 s2;
    AudioSource audioSource;

    /// <summary>
    /// Clears the clip reference on the shared BGM source when the panel is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (audioSource != null)
        {
            audioSource.clip = null;
        }
    }

    void Start()
    {
        // Without a GlobalManager instance nothing is faded or played.
        if (MonoSingleton<GlobalManager>.Instance == null)
        {
            return;
        }
        MonoSingleton<GlobalManager>.Instance.EnableBGM(GlobalManager.playBgm);
        // Adds a fade overlay set to black, then fades it out to reveal the map.
        MonoSingleton<FadeInOut>.Instance.AddFadeGUI().guiTexture.color = Color.black;
        MonoSingleton<FadeInOut>.Instance.FadeOut();

        if (GlobalManager.playBgm)
        {
            // The BGM source is found by tag once and then cached.
            if (audioSource == null)
            {
                var g = GameObject.FindWithTag("BGM");
                if (g != null)
                {
                    audioSource = g.GetComponent<AudioSource>();
                }
            }
            if (audioSource != null)
            {
                // The clip comes from the map presentation object created during loading; a null
                // clip leaves the source silent.
                audioSource.clip = GlobalManager.loadToPlay.mapBGM;
                if (audioSource.clip != null)
                {
                    audioSource.Play();
                }
            }
        }
    }

    void Awake()
    {
        tip = GetComponent<GenericTip>();
        g2 = GetComponent<GameController2>();
        tMenu = GetComponent<TransmitMenu>();
        bMenu = GetComponent<BookMenu>();
        s2 = GetComponent<ShopMenu2>();

        UIEventListener.Get(btnShop).onClick = (go) =>
        {
            // Ignored while another menu holds the controller disabled or while the hero is
            // moving.
            if (g2 == null || !g2.enabled || GlobalManager.mover.moving) { return; }

            PauseHelper.Pause(btnShoe);
            PauseHelper.Pause(btnBook);
            PauseHelper.Pause(btnShop);
            PauseHelper.Pause(btnTitle);

            g2.enabled = false;
            EventDelegate.Callback onBack = () =>
            {
                PauseHelper.Resmue(btnShoe);
                PauseHelper.Resmue(btnBook);
                PauseHelper.Resmue(btnShop);
                PauseHelper.Resmue(btnTitle);

                s2.Open(false);
                g2.enabled = true;
            };
            s2.onBack = onBack;
            s2.SetType(1);
            s2.Open(true);
        };

        UIEventListener.Get(btnTitle).onClick = (go) =>
        {
            if (g2 == null || !g2.enabled || GlobalManager.mover.moving) { return; }

            PauseHelper.Pause(btnShoe);
            PauseHelper.Pause(btnBook);
            PauseHelper.Pause(btnShop);
            PauseHelper.Pause(btnTitle);

            g2.enabled = false;
            tip.SetType(Localization.Get("k596"), Localization.Get("k613"), GenericTip.TipType.CancelOrAccept);
            // On cancel, buttons and controller are restored only after the dialog finishes
            // closing. On accept, the screen fades in, and only when that fade ends does the
            // loading scene start toward the main menu.
            tip.onCancel = () => tip.Open(false).onCloseFinished = () =>
            {
                PauseHelper.Resmue(btnShoe);
                PauseHelper.Resmue(btnBook);
                PauseHelper.Resmue(btnShop);
                PauseHelper.Resmue(btnTitle);

                g2.enabled = true;
            };
            tip.onAccept = () => tip.Open(false).onCloseFinished = () =>
            {
                MonoSingleton<FadeInOut>.Instance.onFadeInEnd = () => {
                    UILoading.LoadLevel(SceneType.MainMenu);
                };
                MonoSingleton<FadeInOut>.Instance.FadeIn();
            };
            tip.Open(true);
        };

        UIEventListener.Get(btnShoe).onClick = (go) =>
        {
            // The shoe also needs a positive shoe count in g2.data.
            if (g2 == null || g2.data.shoe <= 0 || !g2.enabled || GlobalManager.mover.moving) { return; }

            PauseHelper.Pause(btnShoe);
            PauseHelper.Pause(btnBook);
            PauseHelper.Pause(btnShop);
            PauseHelper.Pause(btnTitle);
            
            g2.enabled = false;
            EventDelegate.Callback cb = () =>
            {
                PauseHelper.Resmue(btnShoe);
                PauseHelper.Resmue(btnBook);
                PauseHelper.Resmue(btnShop);
                PauseHelper.Resmue(btnTitle);

                tMenu.Open(false);
                g2.enabled = true;
            };
            tMenu.onBack = cb;
            // Backing out and a failed switch share the same restore callback.
            tMenu.onSwitchMapFailed = cb;
            tMenu.onSwitchMapOk = () =>
            {
                // After a successful switch the hero is moved to the new map's birth node, and the
                // position and floor are stored in g2.data before the panel refresh. With no birth
                // node the game quits.
                var node = GlobalManager.mapMgr.GetBornNode();
                if (node != null)
                {
                    GlobalManager.mover.moveTarget.position = GlobalManager.mapMgr.widgets[node.x, node.y].transform.position;
                    g2.data.lastX = node.x;
                    g2.data.lastY = node.y;
                    g2.data.lastFloor = MapData.current.key;
                    UpdatePanel();
                }
                else
                {
                    Debug.LogWarning("Get Born Node Failed When After Switch Map In Transmit Menu");
                    Application.Quit();
                }
                // Buttons and controller are restored in both branches.
                cb();
            };
            tMenu.Open(true);
        };

        UIEventListener.Get(btnBook).onClick = (go) =>
        {
            if (g2 == null || g2.data.book <= 0 || !g2.enabled || GlobalManager.mover.moving) { return; }

            g2.enabled = false;
            PauseHelper.Pause(btnShoe);
            PauseHelper.Pause(btnBook);
            PauseHelper.Pause(btnShop);
            PauseHelper.Pause(btnTitle);

            var cb = new EventDelegate.Callback(() =>
            {
                PauseHelper.Resmue(btnShoe);
                PauseHelper.Resmue(btnBook);
                PauseHelper.Resmue(btnShop);
                PauseHelper.Resmue(btnTitle);

                bMenu.Open(false);
                g2.enabled = true;
            });
            bMenu.onBack = cb;

            bMenu.Open(true);
        };
    }

    /// <summary>
    /// Copies the current g2.data values into the labels; nothing is shown if no controller was
    /// found.
    /// </summary>
    public void UpdatePanel()
    {
        if (g2 != null)
        {
            labHp.text = g2.data.hp.ToString();
            labAtk.text = g2.data.atk.ToString();
            labDef.text = g2.data.def.ToString();
            labExp.text = g2.data.exp.ToString();
            labGlod.text = g2.data.glod.ToString();
            // The diamond label shows the value returned by UpdateDiamond called with 0.
            labDiamond.text = MonoSingleton<UserManager>.Instance.UpdateDiamond(0).ToString();
            labLv.text = g2.data.lv.ToString();
            labRedKey.text = g2.data.red.ToString();
            labBlueKey.text = g2.data.blue.ToString();
            labYellowKey.text = g2.data.yellow.ToString();
            labFloor.text = "F" + g2.data.lastFloor;

            // Shoe and book icons switch to their active sprites once their counts are positive;
            // nothing here switches them back.
            if (spShoe.spriteName != activeShoeSpName && g2.data.shoe > 0)
            {
                spShoe.spriteName = activeShoeSpName;
            }
            if (spBook.spriteName != activeBookSpName && g2.data.book > 0)
            {
                spBook.spriteName = activeBookSpName;
            }
        }
    }
}
