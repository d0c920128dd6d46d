using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules of the own UI classes (menus, tips, the fader, the battle HUD) and the first-commit rules
/// reached through them (MainMenu's menus and quit prompt, MissionMenu's sort, NormalMission's states).
/// </summary>
public class UiTests
{
    static void Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "ui-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        EngineHost.Reset();
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Frame();
        }
    }

    /// <summary>What the host requires before it clicks an object.</summary>
    static bool Clickable(GameObject go)
    {
        Collider col = go.GetComponent<Collider>();
        return go.activeInHierarchy && col != null && col.enabled && go.layer != UIBehaviour.PausedLayer;
    }

    static void Click(GameObject go, int frames = 2)
    {
        Assert.True(Clickable(go), go.name + " takes no click");
        go.SendMessage("OnPress", true);
        go.SendMessage("OnPress", false);
        go.SendMessage("OnClick");
        Frames(frames);
    }

    /// <summary>The main menu scene on top of the Root managers, after its opening fade.</summary>
    static MainMenu StartMainMenu()
    {
        Fresh();
        Program.Register();
        Application.LoadLevel("Root");
        Application.LoadLevel("MainMenu");
        Frames(15);
        return UnityEngine.Object.FindObjectOfType<MainMenu>();
    }

    [Fact]
    public void Menus_ToMenuAndOnBack_ReturnTheWayTheyCameAndMoveCurrent()
    {
        MainMenu main = StartMainMenu();
        Assert.Same(main, UIMenu.current);

        // Two deep: MainMenu -> RoleMenu -> EquipExtract (same object as RoleMenu), back twice;
        // each back returns to the menu it came from, and the menus' objects stay active.
        RoleMenu roles = main.GetComponentInChildren<RoleMenu>();
        EquipExtract extract = roles.GetComponent<EquipExtract>();
        Click(main.btnCharacter);
        Assert.Same(roles, UIMenu.current);
        Assert.Equal(UIBehaviour.PausedLayer, main.btnStage.layer);
        Click(roles.btnExtract);
        Assert.Same(extract, UIMenu.current);
        Assert.False(roles.rootGo.activeSelf);
        Assert.True(extract.rootGo.activeInHierarchy);
        Assert.True(roles.gameObject.activeSelf);
        Click(extract.btnBack);
        Assert.Same(roles, UIMenu.current);
        Assert.True(roles.rootGo.activeInHierarchy);
        Assert.False(extract.rootGo.activeSelf);
        Click(roles.btnBack);
        Assert.Same(main, UIMenu.current);
        Assert.False(roles.rootGo.activeSelf);
        Assert.True(Clickable(main.btnCharacter));
    }

    [Fact]
    public void GenericTip_ButtonsOnlyCallBack_AndCloseCallbackSetAfterOpenFalseFiresLater()
    {
        MainMenu main = StartMainMenu();
        GenericTip quit = main.GetComponent<GenericTip>();

        // Escape opens MainMenu's quit prompt with both buttons; the menu's buttons are paused.
        EngineHost.PressKey(KeyCode.Escape);
        Frames(1);
        Assert.True(quit.rootGo.activeInHierarchy);
        Assert.Equal(Localization.Get("k662"), quit.labContent.text);
        Assert.True(quit.btnAccept.activeSelf);
        Assert.True(quit.btnCancel.activeSelf);
        Assert.Equal(UIBehaviour.PausedLayer, main.btnStage.layer);

        // Cancel: MainMenu sets onCloseFinished on the tip Open(false) returns; the buttons come
        // back only once the close has played, and MainMenu's own object stays active.
        Click(quit.btnCancel, 0);
        Assert.True(quit.rootGo.activeSelf);
        Frames(1);
        Assert.Equal(UIBehaviour.PausedLayer, main.btnStage.layer);
        Frames(10);
        Assert.False(quit.rootGo.activeSelf);
        Assert.True(main.gameObject.activeSelf);
        Assert.True(Clickable(main.btnStage));

        // The diamond shop's notice is accept-only; with no handler accept does nothing, with the
        // shop's handler it closes and the shop takes clicks again.
        DiamondShop shop = main.GetComponentInChildren<DiamondShop>();
        Click(main.btnDiamond);
        shop.PurchaseFailedTip();
        Assert.True(shop.tip.rootGo.activeInHierarchy);
        Assert.Equal(Localization.Get("k621"), shop.tip.labContent.text);
        Assert.False(shop.tip.btnCancel.activeSelf);
        Assert.Equal(UIBehaviour.PausedLayer, shop.btnRestore.layer);
        EventDelegate.Callback accept = shop.tip.onAccept;
        shop.tip.onAccept = null;
        Click(shop.tip.btnAccept, 10);
        Assert.True(shop.tip.rootGo.activeSelf);
        shop.tip.onAccept = accept;
        Click(shop.tip.btnAccept, 10);
        Assert.False(shop.tip.rootGo.activeSelf);
        Assert.True(Clickable(shop.btnRestore));
    }

    static GameObject Button(string name, GameObject parent)
    {
        GameObject b = new GameObject(name);
        b.layer = 8;
        b.transform.parent = parent.transform;
        b.AddComponent<BoxCollider>();
        return b;
    }

    [Fact]
    public void Tips_UnderAPausedOwnersRoot_TakeClicksOnceOpened()
    {
        Fresh();
        StageMenu owner = null;
        GenericTip tip = null;
        UIEquipmentTip equipTip = null;
        EngineHost.Build(() =>
        {
            GameObject go = new GameObject("Owner");
            go.layer = 8;
            owner = go.AddComponent<StageMenu>();
            owner.rootGo = new GameObject("rootGo");
            owner.rootGo.layer = 8;
            owner.rootGo.transform.parent = go.transform;
            owner.btnBack = Button("btnBack", owner.rootGo);

            GameObject tipGo = new GameObject("GenericTip");
            tipGo.transform.parent = owner.rootGo.transform;
            tip = tipGo.AddComponent<GenericTip>();
            tip.rootGo = new GameObject("rootGo");
            tip.rootGo.transform.parent = tipGo.transform;
            tip.btnAccept = Button("btnAccept", tip.rootGo);
            tip.btnCancel = Button("btnCancel", tip.rootGo);

            GameObject eqGo = new GameObject("UIEquipmentTip");
            eqGo.transform.parent = owner.rootGo.transform;
            equipTip = eqGo.AddComponent<UIEquipmentTip>();
            equipTip.rootGo = new GameObject("rootGo");
            equipTip.rootGo.transform.parent = eqGo.transform;
            equipTip.btnBack = Button("btnBack", equipTip.rootGo);
            equipTip.btnSell = Button("btnSell", equipTip.rootGo);
            equipTip.btnEquip = Button("btnEquip", equipTip.rootGo);
            equipTip.btnUnEquip = Button("btnUnEquip", equipTip.rootGo);
        });
        owner.Open(true);
        Assert.False(tip.rootGo.activeSelf);
        Assert.False(equipTip.rootGo.activeSelf);

        // The owner pauses its whole root, the tips inside with it; an opened tip is live again
        // while the owner's own buttons stay paused.
        owner.OnPause();
        tip.SetType("t", "c", GenericTip.TipType.Cancel);
        tip.Open(true);
        equipTip.Open(true);
        Assert.True(Clickable(tip.btnCancel));
        Assert.False(tip.btnAccept.activeSelf);
        Assert.True(Clickable(equipTip.btnBack));
        Assert.False(Clickable(owner.btnBack));
        Assert.True(owner.gameObject.activeSelf);
    }

    [Fact]
    public void FadeInOut_CallbackStartsTheNextFade_AndIsNotOverwritten()
    {
        Fresh();
        FadeInOut fader = null;
        EngineHost.Build(() =>
        {
            fader = new GameObject("FadeInOut").AddComponent<FadeInOut>();
        });
        Assert.Same(fader, MonoSingleton<FadeInOut>.Instance);

        List<string> log = new List<string>();
        int frame = 0;
        fader.onFadeInEnd = () =>
        {
            log.Add("in " + frame);
            fader.onFadeOutEnd = () =>
            {
                log.Add("out " + frame);
            };
            fader.FadeOut();
        };
        fader.FadeIn();
        GameObject gui = fader.AddFadeGUI();
        Assert.NotNull(gui.GetComponent<GUITexture>());
        for (frame = 1; frame <= 60 && log.Count < 2; frame++)
        {
            EngineHost.Frame();
        }

        // Each fade takes 0.3-0.5 s of frames; the fade-out started inside the fade-in's callback
        // runs to its own end.
        Assert.Equal(2, log.Count);
        int inAt = int.Parse(log[0].Substring(3));
        int outAt = int.Parse(log[1].Substring(4));
        Assert.InRange(inAt, 9, 15);
        Assert.InRange(outAt - inAt, 9, 15);
        Assert.False(gui.activeSelf);
        Frames(20);
        Assert.Equal(2, log.Count);
    }

    [Fact]
    public void BattleMenu_GenerateBtns_SpawnsInsideTheAreaAndKeepsOnGenerate()
    {
        Fresh();
        BattleMenu menu = null;
        PowerButtonArea area = null;
        EngineHost.Build(() =>
        {
            GameObject hud = new GameObject("HUDRoot");
            hud.layer = 8;
            hud.AddComponent<HUDRoot>();
            area = new GameObject("PowerButtonArea").AddComponent<PowerButtonArea>();
            area.radius = 100f;
            area.transform.position = new Vector3(200f, -50f, 0f);

            GameObject prefab = EngineHost.NewPrefab("PowerButton");
            prefab.AddComponent<PowerButton>();
            prefab.AddComponent<TweenScale>();
            prefab.AddComponent<BoxCollider>();

            menu = new GameObject("BattleMenu").AddComponent<BattleMenu>();
            menu.rootGo = new GameObject("rootGo");
            menu.area = area;
            menu.powerBtnPrefabs.Add(prefab);
            menu.powerBtnPrefabs.Add(prefab);
        });

        int generated = 0;
        menu.onGenerate = () =>
        {
            generated++;
        };
        menu.GenerateBtns();
        menu.GenerateBtns();

        // Set once per battle, it runs after every turn's buttons.
        Assert.Equal(2, generated);
        PowerButton[] buttons = UnityEngine.Object.FindObjectsOfType<PowerButton>();
        Assert.Equal(4, buttons.Length);
        foreach (PowerButton b in buttons)
        {
            Assert.Same(HUDRoot.go.transform, b.transform.parent);
            Assert.Equal(8, b.gameObject.layer);
            Vector3 d = b.transform.position - area.transform.position;
            Assert.True(Math.Sqrt(d.x * d.x + d.y * d.y) <= 100.001);
        }
    }

    static NormalMission AddMission(MissionManager mgr, int id, string dataKey, int need, int state)
    {
        GameObject go = new GameObject("mission" + id);
        go.transform.parent = mgr.transform;
        NormalMission m = go.AddComponent<NormalMission>();
        m.info.id = id;
        m.type = NormalMission.Type.DataKey;
        m.dataKey = dataKey;
        m.need = need;
        m.state = state;
        mgr.mainMissions.Add(m);
        return m;
    }

    /// <summary>The rows from the top of the grid down.</summary>
    static List<Mission> Rows(MissionMenu menu)
    {
        List<MissionItem> items = new List<MissionItem>(menu.items);
        items.Sort((a, b) => b.transform.localPosition.y.CompareTo(a.transform.localPosition.y));
        return items.ConvertAll(i => i.refMission);
    }

    static MissionItem Row(MissionMenu menu, Mission m)
    {
        return menu.items.Find(i => i.refMission == m);
    }

    [Fact]
    public void MissionMenu_SortsFinishedUnlockedLockedAwarded_AndAnAwardRefreshesTheList()
    {
        MainMenu main = StartMainMenu();
        UserManager user = MonoSingleton<UserManager>.Instance;
        MissionManager mgr = user.missionMgr;
        // Content's two main missions: own a hero (unlocked) -> fight a battle (locked).
        Mission ownHero = mgr.mainMissions[0];
        Mission fight = mgr.mainMissions[1];
        user.userPrefs.SetInt(Def.BattleTimes, 1);
        Mission awarded = AddMission(mgr, 901, "test.done", 1, Mission.Awarded);
        Mission slipped = AddMission(mgr, 902, "test.none", 99, Mission.Finished);

        MissionMenu menu = main.GetComponentInChildren<MissionMenu>();
        Click(main.btnMission);

        // NormalMission: reached -> Finished; a Finished one short of its goal drops back to
        // UnLocked; a Locked one shows no progress.
        Assert.Equal(Mission.Finished, ownHero.state);
        Assert.Equal(Mission.UnLocked, slipped.state);
        Assert.Equal(Mission.Locked, fight.state);
        Assert.Equal("0/1", Row(menu, fight).labStep.text);
        Assert.Equal(new List<Mission> { ownHero, slipped, fight, awarded }, Rows(menu));
        Assert.True(Row(menu, ownHero).btnAward.activeSelf);
        Assert.False(Row(menu, slipped).btnAward.activeSelf);

        // The award unlocks the next mission; the list refreshes it (already fought once, so it is
        // finished at once) and sorts again.
        Click(Row(menu, ownHero).btnAward);
        Assert.Equal(Mission.Awarded, ownHero.state);
        Assert.Equal(Mission.Finished, fight.state);
        List<Mission> rows = Rows(menu);
        Assert.Same(fight, rows[0]);
        Assert.Same(slipped, rows[1]);
        Assert.Contains(ownHero, rows.GetRange(2, 2));
        Assert.False(Row(menu, ownHero).btnAward.activeSelf);
    }
}
