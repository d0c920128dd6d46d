/*
 * Plays the game's menus, role menu, missions and shops by sending typed commands (wait, click,
 * key, press, release, labels) through PlayDriver, then checks the printed output and the files
 * the game saved in a fresh data folder. Labels cuts the output into one entry per "labels"
 * command, so shown[i] is always the i-th print, and each test's indexes follow its own command
 * order. Tests that run twice on one folder check what a restart keeps, with NextStart as the
 * second start. RunHere is used where an Action has to run in this process between commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

/// <summary>
/// The jobs of the start, the menus, the role menu, the missions and the store stand-ins, played
/// through examples/Play as a player types them.
/// </summary>
public class MenuJobTests
{
    /// <summary>A later start: the logo goes straight to the main menu.</summary>
    static readonly string[] NextStart = { "wait 6" };

    /// <summary>
    /// Builds a new array with start's commands first and the extra ones after, leaving start
    /// unchanged; for example Then(NextStart, "labels") gives { "wait 6", "labels" }.
    /// </summary>
    static string[] Then(string[] start, params string[] commands)
    {
        return start.Concat(commands).ToArray();
    }

    static string Save(string data, string file)
    {
        return File.ReadAllText(Path.Combine(data, "Save", file + ".unity3d"));
    }

    /// <summary>
    /// Reads the player prefs, which sit at the root of the data folder rather than under Save.
    /// </summary>
    static string Prefs(string data)
    {
        return File.ReadAllText(Path.Combine(data, "playerprefs.json"));
    }

    // ---------------------------------------------------------------------------- the start and the main menu

    [Fact]
    public void FirstStartWritesTheSavesAndTheLogoDownloadsBeforeTheCartoon()
    {
        // A new folder per test means no save from another test can leak in, so this run is a
        // first start.
        string data = PlayDriver.NewDataDir();
        // The three prints come at 2 s (before the download prompt), at 4 s (prompt shown) and 5 s
        // after the download (first cartoon panel), and they become shown[0], shown[1] and
        // shown[2].
        string output = PlayDriver.Run(data, "wait 2", "labels", "wait 2", "labels", "click btnDL", "wait 5", "labels");
        List<string> shown = Labels(output);

        Assert.DoesNotContain("labDL", shown[0]);
        Assert.Contains("labDL: Download the game data", shown[1]);
        Assert.Contains("DownLoad OBB OK", output);
        Assert.Contains("labPanel0: " + MenuScenes.CartoonTexts[0], shown[2]);

        // Each of these saves must exist after a first start, because Save throws on a missing
        // file.
        Assert.Contains("\"ver\":40", Save(data, "VersionCheck/flag"));
        Assert.Contains("\"glod\":500", Save(data, "User/profile"));
        Assert.Contains("{\"hashId\":1100,\"amount\":5}", Save(data, "Items/own"));
        Assert.Contains("\"id\":\"user\"", Save(data, "Preferences/user"));
        Assert.Contains("\"id\":1", Save(data, "Mission/main"));
        Assert.Contains("\"id\":101", Save(data, "Mission/achievement"));
    }

    [Fact]
    public void CartoonShowsAPanelAClickOnceTheLastHasAppearedThenOpensTheMainMenu()
    {
        string data = PlayDriver.NewDataDir();
        // Trace: the first click moves to panel 1 and the immediate second click is refused, so
        // shown[0] is panel 1. Each later click comes 1 s after the one before, so shown[1] is
        // panel 3. The last click leads to the main menu, seen 4 s later in shown[2].
        string output = PlayDriver.Run(data, "wait 4", "click btnDL", "wait 5",
            "click Cartoon", "click Cartoon", "labels", "wait 1",
            "click Cartoon", "wait 1", "click Cartoon", "wait 1", "labels",
            "click Cartoon", "wait 4", "labels");
        List<string> shown = Labels(output);

        // The second click came while panel 1 was still appearing.
        Assert.Contains("[host] nothing clickable named Cartoon (not taking clicks)", output);
        Assert.Contains("labPanel1: ", shown[0]);
        Assert.Contains("labPanel3: " + MenuScenes.CartoonTexts[3], shown[1]);
        // Only the current panel's label is printed, so panel 0's label has gone by the time panel
        // 3 shows.
        Assert.DoesNotContain("labPanel0", shown[1]);
        Assert.Contains("labGlod: 500", shown[2]);
        Assert.Contains("{\"key\":\"playedCartoon\",\"val\":1}", Save(data, "Preferences/user"));
    }

    [Fact]
    public void SecondStartGoesStraightToTheMainMenuWithTheSavedData()
    {
        // Both runs use this folder, so the second one is a restart over the first run's saves.
        string data = PlayDriver.NewDataDir();
        // First start: buy the second hero (300 gold), which leaves 200.
        PlayDriver.Run(data, Then(FirstStart, "click btnCharacter", "click btnRight", "click btnShangChang",
            "click GenericTip/btnAccept", "wait 0.5"));

        // "wait 6" is the same as NextStart; the output must then hold no download label and no
        // cartoon label.
        string output = PlayDriver.Run(data, "wait 6", "labels", "click btnCharacter", "labels");
        List<string> shown = Labels(output);

        Assert.DoesNotContain("labDL", output);
        Assert.DoesNotContain("labPanel", output);
        // 500 starting gold minus the 300 paid in the first run leaves 200, read back from the
        // save.
        Assert.Contains("labGlod: 200", shown[0]);
        Assert.Contains("labDiamond: 20", shown[0]);
        Assert.Contains("labName: cike", shown[1]);
        Assert.Contains("{\"hashId\":1100,\"amount\":5}", Save(data, "Items/own"));
        // The cartoon flag is checked in the prefs file here, with the key spelled
        // "PlayedCartoon", not in the Preferences/user save.
        Assert.Contains("\"PlayedCartoon\": 1", Prefs(data));
    }

    [Fact]
    public void LoadingSavesThenLoadsTheMapAndHeroBundlesCountingToFiveOfFive()
    {
        string data = PlayDriver.NewDataDir();
        // The loading screen opens on this click, and the 0.3 s wait lets it begin before the
        // first look.
        List<string> commands = Then(FirstStart, "click btnXuzhang", "wait 0.3").ToList();
        // A look each frame.
        for (int i = 0; i < 40; i++)
        {
            // 40 looks at 0.034 s apart cover about 1.36 s, so each progress value should be
            // printed at least once.
            commands.Add("wait 0.034");
            commands.Add("labels");
        }
        commands.Add("wait 3");
        commands.Add("labels");
        string output = PlayDriver.Run(data, commands.ToArray());
        List<string> shown = Labels(output);

        // Takes the first labProgress line of each print, drops prints without one or with an
        // empty value, and keeps the first of any repeats in order. The result is the series of
        // values seen, so a skipped or reordered step fails the Equal.
        List<string> steps = shown.Select(l => l.Split('\n').FirstOrDefault(s => s.StartsWith("labProgress: ")))
            .Where(s => s != null && s.Length > "labProgress: ".Length).Distinct().ToList();
        Assert.Equal(new[] { "labProgress: 0/5", "labProgress: 1/5", "labProgress: 2/5", "labProgress: 3/5", "labProgress: 4/5", "labProgress: 5/5" }, steps);
        // The user data is saved (the items save logs) before the first step.
        int click = output.IndexOf("> click btnXuzhang");
        // The search starts at the click, so any "[Log] False" printed before it is not counted.
        Assert.True(output.IndexOf("[Log] False", click) < output.IndexOf("labProgress: 0/5"));
        // Once loading is done, the last print shows a labHp label.
        Assert.Contains("labHp: ", shown[shown.Count - 1]);
    }

    [Fact]
    public void MainMenuButtonsOpenTheirMenusBackReturnsAndEscapeAsksBeforeQuitting()
    {
        string data = PlayDriver.NewDataDir();
        // Print order: shown[0] is the main menu and shown[1] the role menu. shown[2] to shown[8]
        // are the seven menus, then shown[9] is the quit prompt and shown[10] is Help after
        // cancel. The click on btnStage just after the role menu opens is refused, as is the click
        // on btnHelp while the prompt is open.
        string output = PlayDriver.Run(data, Then(FirstStart,
            "labels",
            "click btnCharacter", "labels", "click btnStage", "click RoleMenu/btnBack",
            "click btnStage", "labels", "click StageMenu/btnBack",
            "click btnMission", "labels", "click MissionMenu/btnBack",
            "click btnShop", "labels", "click ShopMenu/btnBack",
            "click btnGlod", "labels", "click GlodShop/btnBack",
            "click btnDiamond", "labels", "click DiamondShop/btnBack",
            "click btnSetting", "labels", "click SettingMenu/btnBack",
            "click btnHelp", "labels", "click HelpMenu/btnBack",
            "key Escape", "labels", "click btnHelp", "click QuitTip/btnCancel", "wait 0.5",
            "click btnHelp", "labels", "click HelpMenu/btnBack",
            "key Escape", "click QuitTip/btnAccept", "labels"));
        List<string> shown = Labels(output);

        Assert.Contains("labGlod: 500", shown[0]);
        Assert.Contains("labDiamond: 20", shown[0]);
        Assert.Contains("labName: zhanshi", shown[1]);
        // While the role menu is open, the main menu's buttons are on the paused layer, so the
        // host refuses the click.
        Assert.Contains("[host] nothing clickable named btnStage (paused)", output);
        string[] titles = { "Stages", "Missions", "Shop", "Gold shop", "Diamond shop", "Settings", "Help" };
        for (int i = 0; i < titles.Length; i++)
        {
            // Each menu is opened, printed once and closed, so menu i is found at shown[2 + i].
            Assert.Contains("labTitle: " + titles[i], shown[2 + i]);
        }
        // The quit prompt: while it is open the buttons wait; cancel gives them back.
        Assert.Contains("labTitle: k596", shown[9]);
        Assert.Contains("labContent: k662", shown[9]);
        // This refusal is the first btnHelp click, sent while the prompt is still open; only after
        // cancel and 0.5 s does Help open.
        Assert.Contains("[host] nothing clickable named btnHelp (paused)", output);
        Assert.Contains("labTitle: Help", shown[10]);
        // Accept quits; the saves are written as it does.
        Assert.Equal(11, shown.Count);
        // Line endings are made "\n" first so the ending check does not depend on the platform.
        Assert.EndsWith("[host] the game quit\n", output.Replace("\r\n", "\n"));
        // The preferences save is on disk after the quit.
        Assert.True(File.Exists(Path.Combine(data, "Save", "Preferences", "user.unity3d")));
    }

    [Fact]
    public void SettingsKeepLanguageMusicAndSoundAcrossARestart()
    {
        string data = PlayDriver.NewDataDir();
        // Language, music and sound are each changed once; the role menu then shows the role name
        // in the chosen language.
        string output = PlayDriver.Run(data, Then(FirstStart, "click btnSetting", "click btnChinese",
            "click btnMusic", "click btnSound", "click SettingMenu/btnBack", "click btnCharacter", "labels"));
        Assert.Contains("[Log] Chinese", output);
        Assert.Contains("labName: 战士", Labels(output)[0]);
        string prefs = Prefs(data);
        Assert.Contains("\"Language\": \"Chinese\"", prefs);
        Assert.Contains("\"playBgm\": 0", prefs);
        Assert.Contains("\"playFxSound\": 0", prefs);

        // After a restart the language holds, and music switches from the kept "off" back on.
        output = PlayDriver.Run(data, Then(NextStart, "click btnCharacter", "labels", "click RoleMenu/btnBack",
            "click btnSetting", "click btnMusic"));
        Assert.Contains("labName: 战士", Labels(output)[0]);
        prefs = Prefs(data);
        Assert.Contains("\"playBgm\": 1", prefs);
        Assert.Contains("\"playFxSound\": 0", prefs);
    }

    [Fact]
    public void EndScreenShowsItsPictureWaitsThenAClickReturnsToTheMainMenu()
    {
        string data = PlayDriver.NewDataDir();
        // What the classic boss's defeat does (BattleController2), then what the story's end does.
        Action classicEnd = () => { GameEnd.storyMode = false; UILoading.LoadLevel(SceneType.GameEnd); };
        Action storyEnd = () => { GameEnd.storyMode = true; UILoading.LoadLevel(SceneType.GameEnd); };
        // The strings are cast to object so that commands and Actions can share one ordered steps
        // array.
        string output = PlayDriver.RunHere(data, FirstStart.Cast<object>().Concat(new object[]
        {
            classicEnd, "wait 2", "labels", "click GameEnd", "wait 3", "click GameEnd", "wait 4", "labels",
            storyEnd, "wait 2", "labels",
        }).ToArray());
        List<string> shown = Labels(output);

        Assert.Contains("texEnd: [picture classicEnd]", shown[0]);
        // Fading in (1 s), then 3 s more: clicks wait.
        Assert.Contains("[host] nothing clickable named GameEnd (not taking clicks)", output);
        Assert.Contains("labGlod: 500", shown[1]);
        Assert.DoesNotContain("texEnd", shown[1]);
        // The story end, loaded the same way with the flag set, shows its own picture.
        Assert.Contains("texEnd: [picture storyEnd]", shown[2]);
    }

    [Fact]
    public void DecorationsRun()
    {
        string data = PlayDriver.NewDataDir();
        float before = 0f;
        float after = 0f;
        // Looks the cloud up by path on every call, so each reading is its position at that
        // moment.
        Func<float> cloudX = () => GameObject.Find("CloudInMainMenu/cloudFront").transform.localPosition.x;
        // The last cartoon click opens the loading screen on the way to the main menu.
        string output = PlayDriver.RunHere(data, Then(FirstStart.Take(FirstStart.Length - 1).ToArray(), "wait 1", "labels", "wait 3")
            .Cast<object>().Concat(new object[]
            {
                (Action)(() => before = cloudX()), "wait 1", (Action)(() => after = cloudX()),
                "press btnXuzhang", "labels", "release btnXuzhang", "labels",
            }).ToArray());
        List<string> shown = Labels(output);

        // The loading tip is one of its texts.
        string tip = shown[0].Split('\n').First(s => s.StartsWith("labTip: ")).Substring("labTip: ".Length);
        // The tip must be one of the elements of LoadingTips, not a substring of one.
        Assert.Contains(tip, MenuScenes.LoadingTips);
        // The clouds drift left.
        Assert.True(after < before);
        // Holding a mode's button shows what it is.
        Assert.Contains("labTipXuzhang: ", shown[1]);
        // Releasing the button hides the tip again.
        Assert.DoesNotContain("labTipXuzhang", shown[2]);
    }

    // ---------------------------------------------------------------------------- the role menu

    [Fact]
    public void RoleMenuShowsTheRoleAndStepsThroughTheRolesWithinTheEnds()
    {
        string data = PlayDriver.NewDataDir();
        // The roles step within their ends. From role 0, right gives role 1 (shown[1]), two more
        // rights give role 2 with the extra one ignored (shown[2]), and three lefts reach role 0
        // and stop (shown[3]).
        string output = PlayDriver.Run(data, Then(FirstStart, "click btnCharacter", "labels",
            "click btnRight", "labels", "click btnRight", "click btnRight", "labels",
            "click btnLeft", "click btnLeft", "click btnLeft", "labels"));
        List<string> shown = Labels(output);

        // The role's stats, in this exact label order; the check needs "\n" line endings, hence
        // the Replace.
        string first = "labName: zhanshi\nlabLv: 1\nlabHp: 200\nlabAtk: 20\nlabDef: 10\nlabExp: 0/50\n";
        Assert.Contains(first, shown[0].Replace("\r\n", "\n"));
        // Counts whole lines equal to "labLv: Lv1", the bag entries' level text, which differs
        // from the role's "labLv: 1"; a new profile has three.
        Assert.Equal(3, shown[0].Split('\n').Count(s => s == "labLv: Lv1"));
        Assert.Contains("labName: cike\nlabLv: 1\nlabHp: 160\nlabAtk: 24", shown[1].Replace("\r\n", "\n"));
        Assert.Contains("labName: mofashi", shown[2]);
        Assert.Contains(first, shown[3].Replace("\r\n", "\n"));
    }

    [Fact]
    public void ShangChangSelectsOwnedRolesAndSellsLockedOnesForGoldOrDiamonds()
    {
        string data = PlayDriver.NewDataDir();
        // Print order: shown[0] is role 0, then shown[1] is role 1's price tip. After cancel comes
        // shown[2], after buying shown[3], then shown[4] is the notice from role 2's tip. shown[5]
        // is back on role 0 before it is clicked, and shown[6] comes after the click.
        string output = PlayDriver.Run(data, Then(FirstStart, "click btnCharacter", "labels",
            "click btnRight", "click btnShangChang", "labels", "click GenericTip/btnCancel", "wait 0.5", "labels",
            "click btnShangChang", "click GenericTip/btnAccept", "wait 0.5", "labels",
            "click btnRight", "click btnShangChang", "click GenericTip/btnAccept", "labels",
            "click GenericTip/btnAccept", "wait 0.5", "click btnLeft", "click btnLeft", "labels",
            "click btnShangChang", "labels"));
        List<string> shown = Labels(output);

        Assert.Contains("labShangChang: k581", shown[0]);
        // The confirm text carries the role's price, 300.
        Assert.Contains("labContent: k586 300 k580", shown[1]);
        Assert.DoesNotContain("labContent", shown[2]);
        Assert.Contains("labGlod: 500", shown[2]);
        // Bought with gold: paid, unlocked and selected.
        Assert.Contains("labGlod: 200", shown[3]);
        Assert.Contains("labShangChang: k581", shown[3]);
        // Too few diamonds: a notice, nothing paid.
        Assert.Contains("labContent: k584 k585", shown[4]);
        Assert.Contains("labDiamond: 20", shown[4]);
        // After role 1 was bought and selected, role 0 shows k582; clicking it shows k581 again in
        // shown[6].
        Assert.Contains("labShangChang: k582", shown[5]);
        Assert.Contains("labName: zhanshi", shown[6]);
        Assert.Contains("labShangChang: k581", shown[6]);
    }

    [Fact]
    public void BagTabsSwitchBetweenEquipmentAndItems()
    {
        string data = PlayDriver.NewDataDir();
        string output = PlayDriver.Run(data, Then(FirstStart, "click btnCharacter", "click btnToItem", "labels",
            "click btnToEquip", "labels"));
        List<string> shown = Labels(output);

        // The items tab lists the starting item with amount 5, matching the Items/own save.
        Assert.Contains("labAmount: 5", shown[0]);
        Assert.DoesNotContain("labLv: Lv1", shown[0]);
        Assert.DoesNotContain("labAmount", shown[1]);
        Assert.Contains("labLv: Lv1", shown[1]);
    }

    [Fact]
    public void EquipmentTipEquipsUnequipsAndSellsAndALockedRoleGetsAHint()
    {
        string data = PlayDriver.NewDataDir();
        // Print order: shown[0] is the first piece's tip, shown[1] is after equipping it and
        // shown[2] the worn head's tip. shown[3] is after unequipping, shown[4] the sell prompt
        // and shown[5] after the sale. The last click, on a role not owned, only gives a hud hint.
        string output = PlayDriver.Run(data, Then(FirstStart, "click btnCharacter",
            "click UIEquipment[0]", "labels", "click btnEquip", "labels",
            "click uiHead", "labels", "click btnUnEquip", "labels",
            "click UIEquipment[0]", "click btnSell", "labels", "click GenericTip/btnAccept", "wait 0.5", "labels",
            "click btnRight", "click UIEquipment[0]"));
        List<string> shown = Labels(output);

        // The info label joins its parts with " | ", keys and values in this order.
        Assert.Contains("labInfo: k589铁盔 | k6151 | k590Normal | k59460", shown[0]);
        Assert.Contains("labEquip: Equip", shown[0]);
        // Worn: the head adds 60 health; the bag keeps the other two pieces.
        Assert.Contains("labHp: 260", shown[1]);
        Assert.Equal(3, shown[1].Split('\n').Count(s => s == "labLv: Lv1"));
        Assert.Contains("labUnEquip: Unequip", shown[2]);
        Assert.Contains("labHp: 200", shown[3]);
        // Selling asks first, then pays 60% of the price (100) and drops the piece.
        Assert.Contains("labContent: k240 | 铁剑 | k580+60", shown[4]);
        // 500 gold plus 60 (60% of 100) gives 560.
        Assert.Contains("labGlod: 560", shown[5]);
        // The sale removes one piece, so the bag shows two "labLv: Lv1" lines where it showed
        // three.
        Assert.Equal(2, shown[5].Split('\n').Count(s => s == "labLv: Lv1"));
        // No print follows the last click, so the hint is found in the hud output.
        Assert.Contains("[hud] k588", output);
    }

    [Fact]
    public void SkillListSlidesAndExtractAndUpgradeOpenAndReturn()
    {
        string data = PlayDriver.NewDataDir();
        // The first btnSkill click opens the skill list and the second closes it; each 0.5 s wait
        // lets the slide finish before the look.
        string output = PlayDriver.Run(data, Then(FirstStart, "click btnCharacter",
            "click btnSkill", "wait 0.5", "labels", "click btnSkill", "wait 0.5", "labels",
            "click btnExtract", "labels", "click EquipExtract/btnBack", "labels",
            "click btnintensify", "labels", "click EquipIntensify/btnBack", "labels"));
        List<string> shown = Labels(output);

        Assert.Contains("labSkills: chongji Lv1 | tiebi Lv1", shown[0]);
        Assert.DoesNotContain("labSkills", shown[1]);
        Assert.Contains("labTitle: Extract", shown[2]);
        // The role panel's name is not shown while Extract is open, and it comes back after Back.
        Assert.DoesNotContain("labName", shown[2]);
        Assert.Contains("labName: zhanshi", shown[3]);
        Assert.Contains("labTitle: Upgrade", shown[4]);
        Assert.Contains("labName: zhanshi", shown[5]);
    }

    [Fact]
    public void MissionsListSortedAndSwitchLists()
    {
        string data = PlayDriver.NewDataDir();
        // A fresh profile's main list is shown first, then achievements, then main again after the
        // award button is clicked.
        string output = PlayDriver.Run(data, Then(FirstStart, "click btnMission", "labels",
            "click btnAchievement", "labels", "click btnMain", "click btnAward", "labels"));
        List<string> shown = Labels(output);

        // Finished before Locked.
        Assert.True(shown[0].IndexOf("Own a hero") < shown[0].IndexOf("Fight a battle"));
        Assert.Contains("labState: Finished", shown[0]);
        // The achievement list holds its own missions, not the main ones.
        Assert.Contains("labDesc: Defeat a monster", shown[1]);
        Assert.DoesNotContain("Own a hero", shown[1]);
        // Awarded goes last, after the mission it unlocked.
        Assert.True(shown[2].IndexOf("Fight a battle") < shown[2].IndexOf("Own a hero"));
    }

    [Fact]
    public void AFinishedMissionPaysItsAwardUnlocksTheNextAndKeepsAcrossARestart()
    {
        string data = PlayDriver.NewDataDir();
        string output = PlayDriver.Run(data, Then(FirstStart, "click btnMission", "click btnAward", "labels",
            "click MissionMenu/btnBack", "labels"));
        List<string> shown = Labels(output);
        // Whole rows: text, step and state must appear together in this order.
        string awarded = "labDesc: Own a hero | Own a hero (1) | Glod +100\nlabStep: 1/1\nlabState: Awarded";
        string unlocked = "labDesc: Fight a battle | Fight a battle (1) | Diamond +5\nlabStep: 0/1\nlabState: UnLocked";
        Assert.Contains(awarded, shown[0].Replace("\r\n", "\n"));
        Assert.Contains(unlocked, shown[0].Replace("\r\n", "\n"));
        // 500 + 100 award = 600 on returning to the main menu.
        Assert.Contains("labGlod: 600", shown[1]);

        // After the restart, the same rows and gold come from the saves.
        output = PlayDriver.Run(data, Then(NextStart, "click btnMission", "labels"));
        shown = Labels(output);
        Assert.Contains(awarded, shown[0].Replace("\r\n", "\n"));
        Assert.Contains(unlocked, shown[0].Replace("\r\n", "\n"));
        Assert.Contains("labGlod: 600", shown[0]);
    }

    // ---------------------------------------------------------------------------- the shops and the store

    [Fact]
    public void DiamondShopBuysOnlyWhatTheStoreGrants()
    {
        string data = PlayDriver.NewDataDir();
        // Print order: shown[0] is after the unpaid buy, shown[1] after the granted 500 pack,
        // shown[2] after the second double_coins buy. The grants come from Actions run between the
        // clicks, so this uses RunHere.
        string output = PlayDriver.RunHere(data, Then(FirstStart, "click btnDiamond", "click btn60diamonds", "labels",
            "click btnRestore").Cast<object>().Concat(new object[]
            {
                (Action)(() => OnePF.OpenIAB.GrantForTest("500diamonds")), "click btn500diamonds", "labels",
                (Action)(() => OnePF.OpenIAB.GrantForTest("double_coins")), "click btndouble_coins",
                "click btndouble_coins", "labels", "click ShopTip/btnAccept", "wait 0.5",
            }).ToArray());
        List<string> shown = Labels(output);

        // Unpaid: the overlay opens and closes, nothing is added.
        Assert.Contains("[Log] UIHolding: waiting...\n[Log] purchaseFailedEvent: Purchase failed: no payment possible here (60diamonds), errorCode = 6\n[Log] UIHolding: done",
            output.Replace("\r\n", "\n"));
        // The failed purchase leaves the starting 20 diamonds.
        Assert.Contains("labDiamond: 20", shown[0]);
        Assert.Contains("[Log] restoreSucceededEvent", output);
        // With nothing bought, restore succeeds but restores no transaction.
        Assert.DoesNotContain("transactionRestoredEvent", output);
        // Granted: the diamonds come and the consumable is consumed.
        Assert.Contains("labDiamond: 520", shown[1]);
        Assert.Contains("consumePurchaseSucceededEvent: ", output);
        // A pack is kept; buying it again is "already owned" (7), shown as the shop's notice.
        Assert.Contains("errorCode = 7", output);
        Assert.Contains("labContent: k621", shown[2]);
        // The kept pack is saved once with amount 1, even though it was bought twice.
        Assert.Contains("{\"hashId\":2004,\"amount\":1}", Save(data, "Items/own"));
    }

    [Fact]
    public void LeaderboardSignsInReportsScoresShowsAndResendsKeptAchievementsAtTheNextSignIn()
    {
        string data = PlayDriver.NewDataDir();
        // Two sign-in clicks, then the second hero is bought, which should open the second stage;
        // the stage menu is opened last.
        string output = PlayDriver.Run(data, Then(FirstStart, "click btnGameCenter", "click btnGameCenter",
            "click btnCharacter", "click btnRight", "click btnShangChang", "click GenericTip/btnAccept", "wait 0.5",
            "click RoleMenu/btnBack", "click btnStage"));
        output = output.Replace("\r\n", "\n");

        int first = output.IndexOf("> click btnGameCenter");
        int second = output.IndexOf("> click btnGameCenter", first + 1);
        // Only the output between the two clicks is checked, so the first sign-in is judged on its
        // own.
        string signIn = output.Substring(first, second - first);
        Assert.Contains("[Log] Successfully authenticated", signIn);
        Assert.DoesNotContain("[Log] *** Start ReportProgress", signIn);
        // The first sign-in reports exactly three scores and no progress, since nothing has been
        // unlocked yet.
        Assert.Equal(3, signIn.Split('\n').Count(s => s == "[Log] ****Start ReportScore"));
        Assert.Contains("[leaderboard] LEADERBOARD_ID_HP 0", signIn);
        // The second click, up to the role menu, does not sign in again but still reports the
        // scores.
        string again = output.Substring(second, output.IndexOf("> click btnCharacter") - second);
        Assert.DoesNotContain("Authenticating", again);
        Assert.Contains("[leaderboard] LEADERBOARD_ID_HP 0", again);
        // A second hero opens the second stage: reported while signed in and kept.
        Assert.Contains("[Log] *** Start ReportProgress", output.Substring(output.IndexOf("> click btnStage")));
        // The unlocked stage achievement is kept in the prefs as 1.
        Assert.Contains("\"YOUR_ACHIEVEMENT_ID_STAGE2\": 1", Prefs(data));

        // The next sign-in sends the kept achievement again.
        output = PlayDriver.Run(data, Then(NextStart, "click btnGameCenter"));
        // The search starts at the sign-in message, so the progress report must come after it.
        Assert.Contains("[Log] *** Start ReportProgress", output.Substring(output.IndexOf("[Log] Successfully authenticated")));
    }

    [Fact]
    public void ClosingTheGameSavesTheMapAndTheRunInBothModes()
    {
        string data = PlayDriver.NewDataDir();
        // In the first mode a map item is clicked and the run ends; the next run on the folder
        // must find the key counted and the item gone from its cell.
        PlayDriver.Run(data, Then(FirstStart, "click btnXuzhang", "wait 6", "click UIWidget[3][0]", "wait 2"));
        string shown = Labels(PlayDriver.Run(data, Then(NextStart, "click btnXuzhang", "wait 6", "labels")))[0];
        Assert.Contains("labBlueKey: 1", shown);
        Assert.DoesNotContain("labItem: Blue Key on UIWidget[3][0]", shown);

        // The second mode repeats the check with its own button, a longer wait and another cell.
        PlayDriver.Run(data, Then(NextStart, "click btnJDMS", "wait 10", "click UIWidget[5][1]", "wait 2"));
        shown = Labels(PlayDriver.Run(data, Then(NextStart, "click btnJDMS", "wait 10", "labels")))[0];
        Assert.Contains("labBlueKey: 1", shown);
        Assert.DoesNotContain("labItem: Blue Key on UIWidget[5][1]", shown);
    }

    [Fact]
    public void MoreAppsButtonAppearsAndShowsMoreApps()
    {
        string data = PlayDriver.NewDataDir();
        // Clicking the button prints the host's "more apps" message.
        string output = PlayDriver.Run(data, Then(FirstStart, "click btnGM"));
        Assert.Contains("[more apps] shown", output);
    }

    [Fact]
    public void AssetBundleLoaderLogsTheCube()
    {
        string data = PlayDriver.NewDataDir();
        // A plain first start logs the loaded cube object.
        string output = PlayDriver.Run(data, FirstStart);
        Assert.Contains("[Log] Cube (UnityEngine.GameObject)", output);
    }
}
