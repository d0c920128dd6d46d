using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ClassicMode scene as the editor holds it: the UI root and its camera, the map (MapManager,
/// MoveController and the panels the floor is drawn on), the classic controller object
/// (GameController2, BattleController2, BattleMenu2, UIRoleStatus, GenericTip, TransmitMenu,
/// BookMenu, ShopMenu2) with its status panel, buttons and menus, the fader, the HUD root and the
/// tap marker; and the bundle "LoadToPlayjingdianban" the Loading scene opens before it.
/// The map is 11 x 93 = 1023 wide and 8 x 93 = 744 high around (0,0); the status panel sits left
/// of it and the buttons right of it, so no collider ever covers a tile.
/// </summary>
public static class ClassicScene
{
    public const string BundleName = "LoadToPlayjingdianban";

    public static void Build()
    {
        GameObject uiRoot = Ui.Root(true);

        // ---- map ------------------------------------------------------------------------------
        GameObject tipRoot;
        Content.AddMap(uiRoot, uiRoot, false, out tipRoot);

        // ---- HUD root, fader, tap marker ---------------------------------------------------------
        Ui.Add<HUDRoot>("HUDRoot", uiRoot);
        Ui.Add<FadeInOut>("FadeInOut", uiRoot);

        UISelectTiper selectTiper = Content.AddSelectTiper(uiRoot, tipRoot, false);

        // ---- the classic controller object --------------------------------------------------------
        GameObject classic = Ui.Go("Classic", uiRoot);
        GameController2 g2 = classic.AddComponent<GameController2>();
        g2.selectTiper = selectTiper;
        BattleController2 battler = classic.AddComponent<BattleController2>();
        BattleMenu2 battleMenu = classic.AddComponent<BattleMenu2>();
        UIRoleStatus status = classic.AddComponent<UIRoleStatus>();
        GenericTip tip = classic.AddComponent<GenericTip>();
        TransmitMenu transmit = classic.AddComponent<TransmitMenu>();
        BookMenu book = classic.AddComponent<BookMenu>();
        ShopMenu2 shop = classic.AddComponent<ShopMenu2>();

        // Status panel, left of the map.
        GameObject statusRoot = Ui.Go("pnlStatus", classic);
        statusRoot.transform.localPosition = new Vector3(-700f, 0f, 0f);
        status.labLv = Ui.Label("labLv", statusRoot);
        status.labHp = Ui.Label("labHp", statusRoot);
        status.labAtk = Ui.Label("labAtk", statusRoot);
        status.labDef = Ui.Label("labDef", statusRoot);
        status.labExp = Ui.Label("labExp", statusRoot);
        status.labGlod = Ui.Label("labGlod", statusRoot);
        status.labDiamond = Ui.Label("labDiamond", statusRoot);
        status.labBlueKey = Ui.Label("labBlueKey", statusRoot);
        status.labYellowKey = Ui.Label("labYellowKey", statusRoot);
        status.labRedKey = Ui.Label("labRedKey", statusRoot);
        status.labFloor = Ui.Label("labFloor", statusRoot);
        LayoutColumn(statusRoot, 0f, 300f, 50f);

        // Buttons, right of the map; the shoe and book show their item once it is owned.
        GameObject btnRoot = Ui.Go("pnlButtons", classic);
        btnRoot.transform.localPosition = new Vector3(700f, 0f, 0f);
        status.btnShoe = Ui.Button("btnShoe", btnRoot);
        status.btnBook = Ui.Button("btnBook", btnRoot);
        status.btnShop = Ui.Button("btnShop", btnRoot);
        status.btnTitle = Ui.Button("btnTitle", btnRoot);
        LayoutColumn(btnRoot, 0f, 150f, 100f);
        status.spShoe = status.btnShoe.GetComponent<UISprite>();
        status.spShoe.spriteName = "shoe_inactive";
        status.activeShoeSpName = "shoe_active";
        status.spBook = status.btnBook.GetComponent<UISprite>();
        status.spBook.spriteName = "book_inactive";
        status.activeBookSpName = "book_active";
        Content.Caption(status.spShoe, "labShoe", false);
        Content.Caption(status.spBook, "labBook", false);

        // The in-map battle panel: both health bars, the monster shown at locationLeft.
        GameObject pnlBattle = Ui.Go("pnlBattle", classic);
        pnlBattle.transform.localPosition = new Vector3(0f, 0f, -100f);
        battleMenu.rootGo = pnlBattle;
        battleMenu.labMonsterHp = Ui.Label("labMonsterHp", pnlBattle);
        battleMenu.labMonsterHp.transform.localPosition = new Vector3(-200f, 200f, 0f);
        battleMenu.spMonsterHp = Ui.Sprite("spMonsterHp", pnlBattle);
        battleMenu.spMonsterHp.transform.localPosition = new Vector3(-200f, 170f, 0f);
        battleMenu.labHeroHp = Ui.Label("labHeroHp", pnlBattle);
        battleMenu.labHeroHp.transform.localPosition = new Vector3(200f, 200f, 0f);
        battleMenu.spHeroHp = Ui.Sprite("spHeroHp", pnlBattle);
        battleMenu.spHeroHp.transform.localPosition = new Vector3(200f, 170f, 0f);
        battleMenu.spMonsterHp.type = UIBasicSprite.Type.Filled;
        battleMenu.spHeroHp.type = UIBasicSprite.Type.Filled;
        Content.Caption(battleMenu.spMonsterHp, "labMonsterBar", true);
        Content.Caption(battleMenu.spHeroHp, "labHeroBar", true);
        GameObject locationLeft = Ui.Go("locationLeft", pnlBattle);
        locationLeft.transform.localPosition = new Vector3(-200f, 0f, 0f);
        battler.locationLeft = locationLeft;
        pnlBattle.SetActive(false);

        // The prompt (btnTitle's "back to the main menu?").
        GameObject pnlTip = Ui.Go("pnlTip", classic);
        pnlTip.transform.localPosition = new Vector3(0f, 0f, -300f);
        tip.rootGo = pnlTip;
        tip.labTitle = Ui.Label("labTitle", pnlTip);
        tip.labTitle.transform.localPosition = new Vector3(0f, 100f, 0f);
        tip.labContent = Ui.Label("labContent", pnlTip);
        tip.btnAccept = Ui.Button("btnAccept", pnlTip);
        tip.btnAccept.transform.localPosition = new Vector3(100f, -100f, 0f);
        tip.btnCancel = Ui.Button("btnCancel", pnlTip);
        tip.btnCancel.transform.localPosition = new Vector3(-100f, -100f, 0f);

        // Teleport: a button per unlocked floor.
        transmit.rootGo = Popup("pnlTransmit", classic);
        Ui.Label("labTitle", transmit.rootGo).text = "Floors";
        transmit.grid = Ui.Add<UIGrid>("grid", transmit.rootGo);
        transmit.btnPrefab = FloorButtonPrefab();
        transmit.btnBack = BackButton(transmit.rootGo);

        // Monster book: a UIMonsterInfo row per kind of monster on the floor.
        book.rootGo = Popup("pnlBook", classic);
        book.grid = Ui.Add<UIGrid>("grid", book.rootGo);
        book.infoPrefab = MonsterInfoPrefab();
        book.btnBack = BackButton(book.rootGo);

        // Shop: goods set 1 (the status bar's shop).
        shop.rootGo = Popup("pnlShop", classic);
        GameObject goods1 = Ui.Go("goods1", shop.rootGo);
        Goods(goods1, "btnBuyHp", ShopBtn.CostType.Glod, 10, ShopBtn.GoodsType.HpUp, 100, "HP +100");
        Goods(goods1, "btnBuyAtk", ShopBtn.CostType.Glod, 20, ShopBtn.GoodsType.AtkUp, 2, "ATK +2");
        Goods(goods1, "btnBuyDef", ShopBtn.CostType.Glod, 20, ShopBtn.GoodsType.DefUp, 2, "DEF +2");
        Goods(goods1, "btnBuyLv", ShopBtn.CostType.Exp, 5, ShopBtn.GoodsType.LvUp, 1, "LV +1");
        Goods(goods1, "btnBuyBlueKey", ShopBtn.CostType.Glod, 10, ShopBtn.GoodsType.LanYaoShi, 1, "Blue Key");
        Goods(goods1, "btnBuyYellowKey", ShopBtn.CostType.Glod, 15, ShopBtn.GoodsType.HuangYaoShi, 1, "Yellow Key");
        Goods(goods1, "btnBuyRedKey", ShopBtn.CostType.Glod, 30, ShopBtn.GoodsType.HongYaoShi, 1, "Red Key");
        Goods(goods1, "btnBuyGlod", ShopBtn.CostType.Diamond, 1, ShopBtn.GoodsType.GlodUp, 50, "Gold +50");
        LayoutColumn(goods1, 0f, 300f, 80f);
        shop.goods.Add(goods1);
        shop.btnBack = BackButton(shop.rootGo);
    }

    /// <summary>The asset bundle the Loading scene opens for map part 7.</summary>
    public static void RegisterBundles()
    {
        EngineHost.RegisterBundle(BundleName + ".unity3d", () => new GameObject[] { NewLoadToPlay() });
    }

    /// <summary>
    /// The classic map part's LoadToPlay prefab: atlas and music, the monsters' prefabs (classic
    /// draws every monster with the room prefabs) and the classic monsters' roles, whose stats suit
    /// a run that starts at hp 1000, atk 10, def 10; the DengZhu profiles; the sounds the map fight
    /// and the doors play.
    /// </summary>
    public static GameObject NewLoadToPlay()
    {
        GameObject p = EngineHost.NewPrefab(BundleName);
        LoadToPlay ltp = p.AddComponent<LoadToPlay>();
        ltp.mapAtlas = Content.Atlas("mapAtlas", p);
        ltp.mapBGM = Content.Clip("jingdianbanBGM");
        ltp.battleBg = new Texture("jingdianban_battleBg");
        ltp.battleAcceptBg = new Texture("jingdianban_battleAcceptBg");
        ltp.bossInMap = Content.AddMonsterPrefabs(p, "bossInMap", true);
        ltp.monsterInRoom = Content.AddMonsterPrefabs(p, "monsterInRoom", false);
        ltp.monsters = AddMonsterRoles(p);
        ltp.dengzhuMgr = Content.AddDengZhu(p);
        ltp.battleFxSounds.Add(Content.Clip("knifehit1"));
        ltp.battleFxSounds.Add(Content.Clip("kaimen_fx"));
        return p;
    }

    /// <summary>
    /// slime is beaten from the start; bat (behind the blue door) and huolong (the boss, behind the
    /// red door upstairs) only after a level bought in the shop.
    /// </summary>
    public static RoleManager AddMonsterRoles(GameObject parent)
    {
        RoleManager mgr = Ui.Add<RoleManager>("monsters", parent);
        Content.MonsterRole(mgr.gameObject, "slime", "史莱姆", 50, 20, 2, 1, 5, 10);
        Content.MonsterRole(mgr.gameObject, "bat", "蝙蝠", 60, 60, 12, 1, 10, 20);
        Content.MonsterRole(mgr.gameObject, "huolong", "火龙", 100, 60, 15, 1, 50, 100);
        return mgr;
    }

    static void Goods(GameObject parent, string name, ShopBtn.CostType costType, int cost, ShopBtn.GoodsType goodsType, int amount, string text)
    {
        GameObject go = Ui.Button(name, parent);
        ShopBtn btn = go.AddComponent<ShopBtn>();
        btn.costType = costType;
        btn.cost = cost;
        btn.goodsType = goodsType;
        btn.amount = amount;
        Ui.Label("labGoods", go).text = text + " / " + cost + " " + costType;
    }

    /// <summary>A popup of the classic object (teleport, book, shop): a panel in front of the map.</summary>
    static GameObject Popup(string name, GameObject parent)
    {
        GameObject pnl = Ui.Go(name, parent);
        pnl.transform.localPosition = new Vector3(0f, 0f, -200f);
        return pnl;
    }

    /// <summary>A popup's back button, added last, at the bottom; the popup starts hidden.</summary>
    static GameObject BackButton(GameObject popup)
    {
        GameObject btnBack = Ui.Button("btnBack", popup);
        btnBack.transform.localPosition = new Vector3(0f, -320f, 0f);
        popup.SetActive(false);
        return btnBack;
    }

    static GameObject FloorButtonPrefab()
    {
        GameObject p = EngineHost.NewPrefab("btnFloor");
        p.layer = Ui.Layer;
        p.AddComponent<UISprite>();
        p.AddComponent<BoxCollider>().size = new Vector3(100f, 40f, 1f);
        Ui.Label("labName", p);
        return p;
    }

    static UIMonsterInfo MonsterInfoPrefab()
    {
        GameObject p = EngineHost.NewPrefab("UIMonsterInfo");
        p.layer = Ui.Layer;
        UIMonsterInfo info = p.AddComponent<UIMonsterInfo>();
        info.labName = Ui.Label("labName", p);
        info.labHp = Ui.Label("labHp", p);
        info.labAtk = Ui.Label("labAtk", p);
        info.labDef = Ui.Label("labDef", p);
        info.labGlod = Ui.Label("labGlod", p);
        info.labExp = Ui.Label("labExp", p);
        info.labDown = Ui.Label("labDown", p);
        LayoutRow(p, 100f, 0f, 90f);
        info.location = Ui.Go("location", p);
        info.location.transform.localPosition = new Vector3(0f, 0f, 0f);
        return info;
    }

    /// <summary>Places the children top to bottom, step apart, starting at (x, y).</summary>
    static void LayoutColumn(GameObject parent, float x, float y, float step)
    {
        Transform t = parent.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            t.GetChild(i).localPosition = new Vector3(x, y - i * step, 0f);
        }
    }

    /// <summary>Places the children left to right, step apart, starting at (x, y).</summary>
    static void LayoutRow(GameObject parent, float x, float y, float step)
    {
        Transform t = parent.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            t.GetChild(i).localPosition = new Vector3(x + i * step, y, 0f);
        }
    }
}
