/*
 * Builds the StoryMode scene graph with the Ui and Content helpers, then writes each component's
 * fields so the scene scripts find one another by reference. The map and the HUD hang under
 * BaseMenu's goInMap, while the battle room has its own root, which is built fully and then left
 * inactive. BattleController and GameController are handed the same BaseMenu, BattleMenu and HUD
 * text objects, so the parts of the scene share them. Content.AddMap must run before
 * Content.AddSelectTiper, because it hands back the tipRoot that the tap marker is built on.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The StoryMode scene as the editor holds it: the UI root and its camera, the map (MapManager,
/// MoveController and the panels the floor is drawn on), GameController, BattleController with the
/// battle room and BattleMenu, the story HUD (BaseMenu) with its tips, the dialog box, the fader,
/// the HUD text roots, the tap marker, the clouds and a RoleMenu opened from the HUD.
/// The map is 11 x 93 = 1023 wide and 8 x 93 = 744 high around (0,0); the HUD buttons sit to the
/// right of it so they never cover a tile.
/// </summary>
public static class StoryScene
{
    public static void Build()
    {
        // Passing true tags this root's camera MainCamera, which Ui.Root does only for the map
        // scenes.
        GameObject uiRoot = Ui.Root(true);

        // ---- story HUD (the map is part of it: the battle room replaces both) -------------------
        GameObject baseGo = Ui.Go("BaseMenu", uiRoot);
        BaseMenu baseMenu = baseGo.AddComponent<BaseMenu>();
        GameObject goInMap = Ui.Go("goInMap", baseGo);
        baseMenu.goInMap = goInMap;

        // ---- map ------------------------------------------------------------------------------
        GameObject tipRoot;
        // The map is built under goInMap, so it sits inside the HUD subtree. Its out parameter
        // tipRoot is needed further down by AddSelectTiper.
        MapManager mapMgr = Content.AddMap(uiRoot, goInMap, true, out tipRoot);
        // This is the map's panel. It and battlePanel are the two panels BattleController is
        // given.
        UIPanel mapPanel = mapMgr.mapRoot.GetComponent<UIPanel>();

        GameObject clouds = Ui.Go("CloudInPlay", goInMap);
        CloudInPlay cloudInPlay = clouds.AddComponent<CloudInPlay>();
        cloudInPlay.front = Ui.Sprite("front", clouds).transform;
        cloudInPlay.back = Ui.Sprite("back", clouds).transform;
        // The back cloud layer starts 2500 units to the left of the front one.
        cloudInPlay.back.localPosition = new Vector3(-2500f, 0f, 0f);

        // ---- HUD text, fader, tap marker ---------------------------------------------------------
        GameObject hudRootGo = Ui.Go("HUDRoot", uiRoot);
        hudRootGo.AddComponent<HUDRoot>();
        GameObject hudTextGo = Ui.Go("HUDTextExample", hudRootGo);
        HUDTextExample hudText = hudTextGo.AddComponent<HUDTextExample>();
        // HUDText sits on the same object as HUDTextExample. The one instance is shared as
        // baseMenu.hudText and gc.hudTip.
        hudText.hudText = hudTextGo.AddComponent<HUDText>();

        Ui.Add<FadeInOut>("FadeInOut", uiRoot);

        UISelectTiper selectTiper = Content.AddSelectTiper(uiRoot, tipRoot, true);

        // ---- the HUD's hero panel, map buttons and tips ----------------------------------------------
        baseMenu.selectTiper = selectTiper;
        baseMenu.hudText = hudText;
        baseMenu.battleBGM = Content.Clip("battleBGM");
        GameObject rolePanel = Ui.Go("rolePanel", goInMap);
        // At x = -700 the hero panel lies left of the map, whose half-width is 1023 / 2 = 511.5.
        rolePanel.transform.localPosition = new Vector3(-700f, 0f, 0f);
        baseMenu.labLv = Ui.Label("labLv", rolePanel);
        baseMenu.labHp = Ui.Label("labHp", rolePanel);
        baseMenu.labAtk = Ui.Label("labAtk", rolePanel);
        baseMenu.labDef = Ui.Label("labDef", rolePanel);
        baseMenu.labExp = Ui.Label("labExp", rolePanel);
        baseMenu.labGlod = Ui.Label("labGlod", rolePanel);
        baseMenu.labDiamond = Ui.Label("labDiamond", rolePanel);
        baseMenu.labBlueKey = Ui.Label("labBlueKey", rolePanel);
        baseMenu.labYellowKey = Ui.Label("labYellowKey", rolePanel);
        baseMenu.labRedKey = Ui.Label("labRedKey", rolePanel);
        // At x = 700 both map buttons lie right of the map's edge at 511.5.
        GameObject btnRole = Ui.Button("btnRole", goInMap);
        btnRole.transform.localPosition = new Vector3(700f, 200f, 0f);
        Ui.Label("labRoleMenu", btnRole).text = "Hero";
        GameObject btnMainMenu = Ui.Button("btnMainMenu", goInMap);
        btnMainMenu.transform.localPosition = new Vector3(700f, 100f, 0f);
        Ui.Label("labMainMenu", btnMainMenu).text = "Main Menu";
        // The two buttons are held twice: in the btns list and in their own fields.
        baseMenu.btns.Add(btnRole);
        baseMenu.btns.Add(btnMainMenu);
        baseMenu.btnRole = btnRole;
        baseMenu.btnMainMenu = btnMainMenu;

        GameObject tips = Ui.Go("tips", baseGo);
        // The tips, the battle room, the dialog box and the menus get z offsets of -200, -100,
        // -300 and -400, so each sits at its own depth.
        tips.transform.localPosition = new Vector3(0f, 0f, -200f);
        baseMenu.genericTip = Tip<GenericTip>("GenericTip", tips);
        BattleTip battleTip = Tip<BattleTip>("BattleTip", tips);
        battleTip.spMonster = Ui.Sprite("spMonster", battleTip.rootGo);
        baseMenu.battleTip = battleTip;

        // All four tips name their accept button btnAccept. A click command therefore needs a path
        // such as WinerTip/btnAccept, or it gets the match with the fewest skipped ancestors, then
        // the first in scene order.
        WinerTip winerTip = Ui.Add<WinerTip>("WinerTip", tips);
        winerTip.rootGo = Ui.Go("rootGo", winerTip.gameObject);
        winerTip.labExpUp = Ui.Label("labExpUp", winerTip.rootGo);
        winerTip.labGlodUp = Ui.Label("labGlodUp", winerTip.rootGo);
        winerTip.labLvUp = Ui.Label("labLvUp", winerTip.rootGo);
        winerTip.btnAccept = Ui.Button("btnAccept", winerTip.rootGo);
        // The win tip's content starts hidden, so its button reports "hidden" to the host until
        // the tip is shown.
        winerTip.rootGo.SetActive(false);
        baseMenu.winerTip = winerTip;

        LoserTip loserTip = Ui.Add<LoserTip>("LoserTip", tips);
        loserTip.rootGo = Ui.Go("rootGo", loserTip.gameObject);
        Ui.Label("labLose", loserTip.rootGo).text = "Defeated";
        loserTip.btnAccept = Ui.Button("btnAccept", loserTip.rootGo);
        baseMenu.loserTip = loserTip;

        DialogBox dialogBox = Ui.Add<DialogBox>("DialogBox", uiRoot);
        dialogBox.rootGo = Ui.Go("rootGo", dialogBox.gameObject);
        dialogBox.rootGo.transform.localPosition = new Vector3(0f, 0f, -300f);
        dialogBox.labDialog = Ui.Label("labDialog", dialogBox.rootGo);
        dialogBox.btnNext = Ui.Button("btnNext", dialogBox.rootGo);
        // Ui.Button gives a 100 x 40 collider. Widening it to 1280 x 720 makes the whole screen
        // the next button.
        dialogBox.btnNext.GetComponent<BoxCollider>().size = new Vector3(1280f, 720f, 1f);

        // ---- battle room -----------------------------------------------------------------------------
        GameObject battleGo = Ui.Go("BattleMenu", uiRoot);
        BattleMenu battleMenu = battleGo.AddComponent<BattleMenu>();
        GameObject battleRoot = Ui.Go("battleRoot", battleGo);
        battleRoot.transform.localPosition = new Vector3(0f, 0f, -100f);
        UIPanel battlePanel = battleRoot.AddComponent<UIPanel>();
        battleMenu.rootGo = battleRoot;
        // The background is added first, so the reading-order print lists it before the controls
        // at the same position.
        Ui.Add<UITexture>("texBattleBg", battleRoot).mainTexture = new Texture("battleRoom");

        UIHealthBar healthBar = Ui.Add<UIHealthBar>("UIHealthBar", battleRoot);
        healthBar.transform.localPosition = new Vector3(0f, 300f, 0f);
        healthBar.labRoleHp = Ui.Label("labRoleHp", healthBar.gameObject);
        healthBar.labMonsterHp = Ui.Label("labMonsterHp", healthBar.gameObject);
        healthBar.spRoleHp = Ui.Sprite("spRoleHp", healthBar.gameObject);
        healthBar.spMonsterHp = Ui.Sprite("spMonsterHp", healthBar.gameObject);
        battleMenu.healthBar = healthBar;

        UIPowerBar powerBar = Ui.Add<UIPowerBar>("UIPowerBar", battleRoot);
        // The power bar at (-400, -300) shares its spot with collectLocation, set below.
        powerBar.transform.localPosition = new Vector3(-400f, -300f, 0f);
        powerBar.spPower = Ui.Sprite("spPower", powerBar.gameObject);
        powerBar.spPower.fillAmount = 0f;
        Content.Caption(powerBar.spPower, "labPower", true);
        battleMenu.powerBar = powerBar;

        // The skill buttons need 40 and 50 power.
        battleMenu.btns.Add(SkillButton(battleRoot, 0, 40));
        battleMenu.btns.Add(SkillButton(battleRoot, 1, 50));

        battleMenu.labRoleLv = Ui.Label("labRoleLv", battleRoot);
        battleMenu.labFloor = Ui.Label("labFloor", battleRoot);
        battleMenu.labMonsterName = Ui.Label("labMonsterName", battleRoot);
        battleMenu.spMonsterIcon = Ui.Sprite("spMonsterIcon", battleRoot);
        Content.Caption(battleMenu.spMonsterIcon, "labMonsterIcon", false);
        battleMenu.powerBtnPrefabs.Add(Content.PowerButtonPrefab());
        // The power buttons built from this prefab are placed by this area, which has a radius of
        // 150.
        battleMenu.area = Ui.Add<PowerButtonArea>("area", battleRoot);
        battleMenu.area.radius = 150f;

        GameObject battleCtrlGo = Ui.Go("BattleController", uiRoot);
        BattleController battler = battleCtrlGo.AddComponent<BattleController>();
        // The battle runs in its own room: both panels are given, and the battle room replaces the
        // map and HUD.
        battler.mode = BattleMode.Room;
        battler.pnls.Add(mapPanel);
        battler.pnls.Add(battlePanel);
        battler.leftLocation = Location("leftLocation", battleRoot, -300f, -100f);
        battler.rightLocation = Location("rightLocation", battleRoot, 300f, -100f);
        // The boss stands at (320, -60) instead of the plain right spot at (300, -100).
        battler.rightLocationBoss = Location("rightLocationBoss", battleRoot, 320f, -60f);
        battler.collectLocation = Location("collectLocation", battleRoot, -400f, -300f);
        battler.battleMenu = battleMenu;
        battler.baseMenu = baseMenu;
        // The battle room is turned off only after everything under it is built. Until it is
        // shown, its buttons are not activeInHierarchy, so clicks on them report "hidden".
        battleRoot.SetActive(false);

        // ---- game controller -----------------------------------------------------------------------
        GameController gc = Ui.Add<GameController>("GameController", uiRoot);
        gc.hudTip = hudText;
        gc.baseMenu = baseMenu;
        gc.battleMenu = battleMenu;
        gc.dialogBox = dialogBox;

        // ---- role menu, opened from the HUD (it refuses role switches in this scene) ----------------
        GameObject menuRoot = Ui.Go("menus", uiRoot);
        menuRoot.transform.localPosition = new Vector3(0f, 0f, -400f);
        // The role menu is built under its own offset root, and BuildRoleMenu's result becomes the
        // HUD's roleMenu.
        baseMenu.roleMenu = MenuScenes.BuildRoleMenu(menuRoot);
    }

    /// <summary>
    /// Builds the shared tip layout: a root holding a title, a content label, accept at (100, -100)
    /// and cancel at (-100, -100). Because of the GenericTip constraint, both GenericTip and
    /// BattleTip use it.
    /// </summary>
    static T Tip<T>(string name, GameObject parent) where T : GenericTip
    {
        T tip = Ui.Add<T>(name, parent);
        // The rootGo child holds everything the tip shows, so the tip's own object can stay active
        // while rootGo is toggled.
        tip.rootGo = Ui.Go("rootGo", tip.gameObject);
        tip.labTitle = Ui.Label("labTitle", tip.rootGo);
        tip.labContent = Ui.Label("labContent", tip.rootGo);
        tip.btnAccept = Ui.Button("btnAccept", tip.rootGo);
        tip.btnAccept.transform.localPosition = new Vector3(100f, -100f, 0f);
        tip.btnCancel = Ui.Button("btnCancel", tip.rootGo);
        tip.btnCancel.transform.localPosition = new Vector3(-100f, -100f, 0f);
        return tip;
    }

    /// <summary>
    /// Sets skill button index at x = 300 + index * 120 and y = -300, so index 0 goes to 300 and
    /// index 1 to 420. The collider is on goBtn, so clicks target a path such as
    /// UISkillButton[1]/goBtn.
    /// </summary>
    static UISkillButton SkillButton(GameObject parent, int index, int powerNeed)
    {
        UISkillButton b = Ui.Add<UISkillButton>("UISkillButton[" + index + "]", parent);
        b.transform.localPosition = new Vector3(300f + index * 120f, -300f, 0f);
        b.powerNeed = powerNeed;
        b.goOffset = Ui.Go("goOffset", b.gameObject);
        b.goBtn = Ui.Button("goBtn", b.goOffset);
        // goBtn's sprite comes from Ui.Button, and the icon is a separate sprite beside it under
        // goOffset.
        b.spBtn = b.goBtn.GetComponent<UISprite>();
        b.spIcon = Ui.Sprite("goIcon", b.goOffset);
        b.goIcon = b.spIcon.gameObject;
        Content.Caption(b.spBtn, "labSkill", false);
        return b;
    }

    /// <summary>
    /// Returns an empty marker transform at (x, y) under parent, for BattleController to place
    /// fighters and collected items by.
    /// </summary>
    static Transform Location(string name, GameObject parent, float x, float y)
    {
        GameObject go = Ui.Go(name, parent);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go.transform;
    }
}
