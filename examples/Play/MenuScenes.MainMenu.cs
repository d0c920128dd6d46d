/*
 * Builds the main menu scene's whole UI in code: BuildMainMenu creates the clouds, the MainMenu
 * object with its quit prompt and databases, the top bar, the play and bottom buttons, then every
 * menu as a child of that object, and finally the bundle loader. Most menus come from Menu<T>,
 * which gives each one a rootGo with a background, a title, a back button and a pop-in tween. The
 * mission menu and the update prompt are built by hand without that tween. FillTip and MainButton
 * are the shared helpers that name, place and skin the pieces. The diamond shop lays out one
 * button per DiamondSkus entry in rows of four.
 */
using UnityEngine;

public static partial class MenuScenes
{
    /// <summary>The store SKUs DiamondShop offers, one buy button each ("btn" + SKU).</summary>
    public static readonly string[] DiamondSkus = new[]
    {
        "60diamonds", "150diamonds", "230diamonds", "500diamonds", "800diamonds", "1200diamonds", "3500diamonds",
        "double_coins", "doubleexp", "giftpack1", "giftpack2new", "giftpack3new",
    };

    /// <summary>
    /// MainMenu: the menu object (MainMenu and its quit prompt, a GenericTip), the scene's databases it
    /// hands to UserManager, gold and diamond labels, the main buttons and every menu they open (all
    /// active, so MainMenu finds them with GetComponentInChildren; each hides its rootGo), the clouds
    /// and the bundle loader.
    /// </summary>
    public static void BuildMainMenu()
    {
        GameObject uiRoot = Ui.Root();

        GameObject clouds = Ui.Go("CloudInMainMenu", uiRoot);
        clouds.transform.localPosition = new Vector3(0f, 400f, 0f);
        CloudInMainMenu cloud = clouds.AddComponent<CloudInMainMenu>();
        cloud.front = Ui.Sprite("cloudFront", clouds).transform;
        cloud.back = Ui.Sprite("cloudBack", clouds).transform;
        // The back cloud starts 2536 units left of the front one, and both sit 400 units above the
        // root's centre.
        cloud.back.localPosition = new Vector3(-2536f, 0f, 0f);

        GameObject go = Ui.Go("MainMenu", uiRoot);
        MainMenu menu = go.AddComponent<MainMenu>();
        GenericTip quitTip = go.AddComponent<GenericTip>();
        // The quit prompt's parts go under a child of the MainMenu object, and the GenericTip
        // component sits on the MainMenu object itself.
        FillTip(quitTip, Ui.Go("QuitTip", go));
        quitTip.rootGo.transform.localPosition = new Vector3(0f, 0f, -500f);

        // The scene's databases: MainMenu gives them to UserManager when it wakes.
        GameObject data = Ui.Go("Database", go);
        data.transform.localPosition = new Vector3(0f, -2000f, 0f);
        // The databases live under the MainMenu object, so they are created and destroyed with it.
        menu.equipmentMgr = Content.AddEquipment(data);
        menu.roleMgr = Content.AddHeroRoles(data);
        menu.roleInRoom = Content.AddHeroPrefabsInRoom(data);

        // Top bar.
        menu.labGlod = Ui.Label("labGlod", go);
        menu.labGlod.transform.localPosition = new Vector3(-300f, 330f, 0f);
        // MainButton also uses the name as the sprite name, so every main button needs a sprite of
        // that exact name.
        menu.btnGlod = MainButton("btnGlod", go, -200f, 330f);
        menu.labDiamond = Ui.Label("labDiamond", go);
        menu.labDiamond.transform.localPosition = new Vector3(0f, 330f, 0f);
        menu.btnDiamond = MainButton("btnDiamond", go, 100f, 330f);

        // The two ways to play; holding one shows what it is.
        menu.btnXuzhang = MainButton("btnXuzhang", go, -200f, 100f);
        // With the name "tipXuzhang", PressTip names the hint's label "labTipXuzhang".
        PressTip(menu.btnXuzhang, "tipXuzhang", "Story mode: climb the tower, meet its people, beat its boss.");
        menu.btnJDMS = MainButton("btnJDMS", go, 200f, 100f);
        PressTip(menu.btnJDMS, "tipJDMS", "Classic mode: keys, doors and monsters, floor after floor.");

        // Bottom row.
        menu.btnCharacter = MainButton("btnCharacter", go, -500f, -300f);
        menu.btnStage = MainButton("btnStage", go, -400f, -300f);
        menu.btnMission = MainButton("btnMission", go, -300f, -300f);
        menu.btnShop = MainButton("btnShop", go, -200f, -300f);
        menu.btnSetting = MainButton("btnSetting", go, 300f, -300f);
        menu.btnHelp = MainButton("btnHelp", go, 400f, -300f);

        // Side buttons: the leaderboard (with the Play Games icon) and more apps (shown once ready).
        menu.btnGameCenter = MainButton("btnGameCenter", go, 550f, 0f);
        // SetSPName gets the button's own sprite and both icon names; which name it applies is
        // left to SetSPName.
        SetSPName icon = menu.btnGameCenter.AddComponent<SetSPName>();
        icon.sp = menu.btnGameCenter.GetComponent<UISprite>();
        icon.gamecenterIcon = "gamecenter";
        icon.playgamesIcon = "playgames";
        menu.btnGM = MainButton("btnGM", go, 550f, -100f);
        // The GM button is created hidden, and nothing in this method turns it on.
        menu.btnGM.SetActive(false);

        // The menus.
        BuildRoleMenu(go);
        BuildMissionMenu(go);
        Menu<StageMenu>(go, "StageMenu", "Stages");
        Menu<ShopMenu>(go, "ShopMenu", "Shop");
        Menu<GlodShop>(go, "GlodShop", "Gold shop");
        BuildDiamondShop(go);
        BuildSettingMenu(go);
        HelpMenu help = Menu<HelpMenu>(go, "HelpMenu", "Help");
        // The help text label sits at the centre of the help menu's rootGo.
        Ui.Label("labHelp", help.rootGo).text = "Tap a tile to walk there. Walk into a monster to fight it.";
        BuildUpdateTiper(go);

        // The loader goes under the UI root, not under MainMenu, so it is not one of the menu's
        // children.
        Ui.Add<AssetsBundleLoader>("AssetsBundleLoader", uiRoot);
    }

    /// <summary>
    /// Places a button at (x, y) in the parent's space and skins it with the sprite named like the
    /// button. This needs Ui.Button to have added a UISprite, or the sprite lookup fails.
    /// </summary>
    static GameObject MainButton(string name, GameObject parent, float x, float y)
    {
        GameObject b = Ui.Button(name, parent);
        b.transform.localPosition = new Vector3(x, y, 0f);
        b.GetComponent<UISprite>().spriteName = name;
        return b;
    }

    /// <summary>A hint under the button, shown while it is held (ButtonPress).</summary>
    static void PressTip(GameObject button, string name, string text)
    {
        GameObject tip = Ui.Go(name, button);
        // The hint sits 60 units below the button's centre.
        tip.transform.localPosition = new Vector3(0f, -60f, 0f);
        // The label name capitalises the first letter of name, so name must not be empty or
        // name[0] throws.
        Ui.Label("lab" + char.ToUpperInvariant(name[0]) + name.Substring(1), tip).text = text;
        tip.SetActive(false);
        button.AddComponent<ButtonPress>().target = tip;
    }

    /// <summary>
    /// A menu of the main menu: its object holds the component; rootGo (shown while open) holds the
    /// title, the back button and what the caller adds. It pops in each time it opens (ResetTween).
    /// </summary>
    static T Menu<T>(GameObject parent, string name, string title) where T : UIMenu
    {
        // The title sits at (0, 300) and the back button at (-560, 300), the same spots
        // BuildMissionMenu uses by hand.
        T menu = Ui.Add<T>(name, parent);
        menu.rootGo = Ui.Go("rootGo", menu.gameObject);
        menu.rootGo.AddComponent<UISprite>().spriteName = "menuBg";
        UILabel labTitle = Ui.Label("labTitle", menu.rootGo);
        labTitle.text = title;
        labTitle.transform.localPosition = new Vector3(0f, 300f, 0f);
        menu.btnBack = Ui.Button("btnBack", menu.rootGo);
        menu.btnBack.transform.localPosition = new Vector3(-560f, 300f, 0f);

        // The scale goes from 0.9 to 1 and the alpha from 0 to 1, both over 0.2 seconds, so the
        // grow and the fade end together.
        TweenScale scale = menu.rootGo.AddComponent<TweenScale>();
        scale.from = new Vector3(0.9f, 0.9f, 1f);
        scale.to = Vector3.one;
        scale.duration = 0.2f;
        TweenAlpha alpha = menu.rootGo.AddComponent<TweenAlpha>();
        alpha.from = 0f;
        alpha.to = 1f;
        alpha.duration = 0.2f;
        ResetTween reset = menu.rootGo.AddComponent<ResetTween>();
        // ResetTween only gets these two tweens, so any other tween added to rootGo is not in this
        // list.
        reset.tweens = new UITweener[] { scale, alpha };
        return menu;
    }

    /// <summary>A prompt's parts under rootGo: title, text, accept and cancel.</summary>
    public static GenericTip FillTip(GenericTip tip, GameObject rootGo)
    {
        // FillTip returns the same tip so a caller can assign it inline, as BuildDiamondShop does.
        // The content label stays at rootGo's origin, between the title at y 100 and the buttons
        // at y -100.
        tip.rootGo = rootGo;
        tip.labTitle = Ui.Label("labTitle", rootGo);
        tip.labTitle.transform.localPosition = new Vector3(0f, 100f, 0f);
        tip.labContent = Ui.Label("labContent", rootGo);
        tip.btnCancel = Ui.Button("btnCancel", rootGo);
        tip.btnCancel.transform.localPosition = new Vector3(-100f, -100f, 0f);
        Ui.Label("labCancel", tip.btnCancel).text = "Cancel";
        tip.btnAccept = Ui.Button("btnAccept", rootGo);
        tip.btnAccept.transform.localPosition = new Vector3(100f, -100f, 0f);
        Ui.Label("labAccept", tip.btnAccept).text = "OK";
        return tip;
    }

    /// <summary>
    /// This menu does not use Menu&lt;T&gt;, so it has no menuBg sprite and no pop-in tweens. Its
    /// title and back button still sit where Menu&lt;T&gt; places them.
    /// </summary>
    static MissionMenu BuildMissionMenu(GameObject parent)
    {
        MissionMenu menu = Ui.Add<MissionMenu>("MissionMenu", parent);
        menu.rootGo = Ui.Go("rootGo", menu.gameObject);
        UILabel labTitle = Ui.Label("labTitle", menu.rootGo);
        labTitle.text = "Missions";
        labTitle.transform.localPosition = new Vector3(0f, 300f, 0f);
        menu.btnBack = Ui.Button("btnBack", menu.rootGo);
        menu.btnBack.transform.localPosition = new Vector3(-560f, 300f, 0f);
        menu.btnMain = Ui.Button("btnMain", menu.rootGo);
        menu.btnMain.transform.localPosition = new Vector3(-100f, 250f, 0f);
        Ui.Label("labMain", menu.btnMain).text = "Main";
        menu.btnAchievement = Ui.Button("btnAchievement", menu.rootGo);
        menu.btnAchievement.transform.localPosition = new Vector3(100f, 250f, 0f);
        Ui.Label("labAchievement", menu.btnAchievement).text = "Achievements";
        // These are the sprite names for an unselected tab and a selected tab.
        menu.inactiveSpName = "tabOff";
        menu.activeSpName = "tabOn";

        menu.sv = Ui.Add<UIScrollView>("sv", menu.rootGo);
        menu.sv.transform.localPosition = new Vector3(0f, 150f, 0f);
        menu.grid = Ui.Add<UIGrid>("grid", menu.sv.gameObject);

        // One row: the mission's text, its progress and state, and the award button.
        GameObject row = EngineHost.NewPrefab("MissionItem");
        row.layer = Ui.Layer;
        MissionItem item = row.AddComponent<MissionItem>();
        item.labDesc = Ui.Label("labDesc", row);
        item.labStep = Ui.Label("labStep", row);
        item.labStep.transform.localPosition = new Vector3(300f, 0f, 0f);
        item.labState = Ui.Label("labState", row);
        item.labState.transform.localPosition = new Vector3(400f, 0f, 0f);
        item.btnAward = Ui.Button("btnAward", row);
        item.btnAward.transform.localPosition = new Vector3(500f, 0f, 0f);
        Ui.Label("labAward", item.btnAward).text = "Award";
        menu.prefab = item;
        return menu;
    }

    static DiamondShop BuildDiamondShop(GameObject parent)
    {
        DiamondShop shop = Menu<DiamondShop>(parent, "DiamondShop", "Diamond shop");
        for (int i = 0; i < DiamondSkus.Length; i++)
        {
            string sku = DiamondSkus[i];
            GameObject b = Ui.Button("btn" + sku, shop.rootGo);
            // Column is i % 4 and row is i / 4. This gives x of -300, -100, 100 and 300 and y of
            // 200, 100 and 0 for the twelve SKUs. For example, i = 5 ("1200diamonds") falls in
            // column 1 and row 1, at (-100, 100).
            b.transform.localPosition = new Vector3(-300f + (i % 4) * 200f, 200f - (i / 4) * 100f, 0f);
            Ui.Label("lab" + sku, b).text = sku;
            // skus and btnBuys grow in the same order, so index i in one matches index i in the
            // other.
            shop.skus.Add(sku);
            shop.btnBuys.Add(b);
        }
        shop.btnRestore = Ui.Button("btnRestore", shop.rootGo);
        // Restore sits at y -250, below the last row at y 0.
        shop.btnRestore.transform.localPosition = new Vector3(0f, -250f, 0f);
        Ui.Label("labRestore", shop.btnRestore).text = "Restore purchases";

        // The store's notices show beside the shop's root, which pauses under them.
        GenericTip tip = Ui.Add<GenericTip>("ShopTip", shop.gameObject);
        // FillTip hands back the tip, so it can be stored directly in shop.tip.
        shop.tip = FillTip(tip, Ui.Go("rootGo", tip.gameObject));
        return shop;
    }

    static SettingMenu BuildSettingMenu(GameObject parent)
    {
        // The two language buttons sit at y 150 and the two sound toggles at y 0, each pair at x
        // -100 and 100.
        SettingMenu setting = Menu<SettingMenu>(parent, "SettingMenu", "Settings");
        LanguageButton(setting.rootGo, "btnChinese", "Chinese", -100f);
        LanguageButton(setting.rootGo, "btnEnglish", "English", 100f);
        SoundButton(setting.rootGo, "btnMusic", SetSound.SoundType.BGM, "Music on/off", -100f);
        SoundButton(setting.rootGo, "btnSound", SetSound.SoundType.FxSound, "Sound effects on/off", 100f);
        return setting;
    }

    static void LanguageButton(GameObject parent, string name, string language, float x)
    {
        GameObject b = Ui.Button(name, parent);
        b.transform.localPosition = new Vector3(x, 150f, 0f);
        b.AddComponent<SetLanguage>().language = language;
        // The label is named after the language, for example "labChinese".
        Ui.Label("lab" + language, b).text = language;
    }

    static void SoundButton(GameObject parent, string name, SetSound.SoundType type, string text, float x)
    {
        GameObject b = Ui.Button(name, parent);
        b.transform.localPosition = new Vector3(x, 0f, 0f);
        b.AddComponent<SetSound>().type = type;
        // Substring(3) drops the "btn" prefix, so "btnMusic" gets the label "labMusic". Names
        // shorter than three characters would throw.
        Ui.Label("lab" + name.Substring(3), b).text = text;
    }

    /// <summary>
    /// This prompt is built by hand with only an accept button and no back button. Its body text
    /// sits at rootGo's origin, 100 units above the button.
    /// </summary>
    static UpdateTiper BuildUpdateTiper(GameObject parent)
    {
        UpdateTiper tiper = Ui.Add<UpdateTiper>("UpdateTiper", parent);
        tiper.rootGo = Ui.Go("rootGo", tiper.gameObject);
        tiper.labBody = Ui.Label("labBody", tiper.rootGo);
        tiper.labBody.text = "A new version is out.";
        tiper.btnAccept = Ui.Button("btnAccept", tiper.rootGo);
        tiper.btnAccept.transform.localPosition = new Vector3(0f, -100f, 0f);
        Ui.Label("labAccept", tiper.btnAccept).text = "Update";
        return tiper;
    }
}
