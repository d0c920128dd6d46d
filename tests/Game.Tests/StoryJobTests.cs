/*
 * Checks story mode end to end by feeding the Play program the same command lines a player types
 * and reading back its text output. The command arrays below are building blocks: Play joins them
 * in order and Repeat copies one, so each test builds a single command list from a fresh data
 * folder. Each `labels` command prints the screen's labels, and Labels returns these blocks in
 * order, so an index into `shown` depends on how many `labels` commands came before it. Tests that
 * must change game state or inspect objects in the middle of a run use RunHere with Action steps.
 * Other tests keep the data folder to read its save files or to play a second session.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static PlayDriver;

/// <summary>
/// The story mode's jobs (the map, its fights and the bag's potion), played through examples/Play
/// on the story map of src/Resources/xuzhang.json as a player types them. The hero starts on
/// UIWidget[5][0] of floor 1; the map objects show as labels "what on UIWidget[x][y]".
/// </summary>
public class StoryJobTests
{
    /// <summary>A first start up to the story map: logo, download, cartoon, main menu, btnXuzhang.</summary>
    static readonly string[] ToStory = PlayDriver.FirstStart.Concat(new[] { "click btnXuzhang", "wait 6" }).ToArray();

    /// <summary>Up to the slime (its normal dialog shows): up the middle, then right along row 2.</summary>
    static readonly string[] ToSlime = { "click UIWidget[5][2]", "wait 1", "click UIWidget[8][2]", "wait 2" };

    /// <summary>From the start to the fight with the bat, through its battle trigger on UIWidget[10][2].</summary>
    static readonly string[] ToBatFight =
    {
        "click UIWidget[5][1]", "wait 1", "click UIWidget[10][1]", "wait 2", "click UIWidget[10][2]", "wait 1",
        "click btnAccept", "wait 1.5",
    };

    /// <summary>A player turn: click the power button while it is green, then wait out both attacks.</summary>
    static readonly string[] GreenHit = { "click PowerButton[0]", "wait 3.5" };

    /// <summary>Through a monster's dialog and the fight prompt into the battle room.</summary>
    static readonly string[] IntoTheFight = { "click btnNext", "wait 1", "click btnAccept", "wait 1.5" };

    /// <summary>
    /// Joins command groups in the order given; for example, Play(ToStory, ToSlime) gives all of
    /// ToStory's commands followed by ToSlime's four.
    /// </summary>
    static string[] Play(params IEnumerable<string>[] parts)
    {
        return parts.SelectMany(p => p).ToArray();
    }

    /// <summary>
    /// Copies one group several times in a row; Repeat(3, GreenHit) gives six commands: click,
    /// wait, click, wait, click, wait.
    /// </summary>
    static string[] Repeat(int times, IEnumerable<string> part)
    {
        return Enumerable.Repeat(part, times).SelectMany(p => p).ToArray();
    }

    /// <summary>
    /// Hands the commands to a new Play process, one line each, and returns its whole standard
    /// output.
    /// </summary>
    static string Run(string data, params string[] commands)
    {
        return PlayDriver.Run(data, commands);
    }

    // ---------------------------------------------------------------------------- the map

    [Fact]
    public void EnteringDrawsTheFrontFloorWithEverythingOnItAndTheHeroOnTheStartTile()
    {
        // The two clicks come after `labels`, so they do not affect the snapshot. Column 11 and
        // row 8 are each one step past the last tile on the board.
        string output = Run(PlayDriver.NewDataDir(), Play(ToStory, new[] { "labels", "click UIWidget[11][0]", "click UIWidget[0][8]" }));
        // The only `labels` command here, so index 0 is the screen right after entering the story
        // map.
        string shown = Labels(output)[0];

        Assert.Contains("labHero: zhanshi on UIWidget[5][0], facing Down, Idle", shown);
        Assert.Contains("labItem: Blue Key on UIWidget[3][0]", shown);
        Assert.Contains("labItem: Red Gem on UIWidget[1][0]", shown);
        Assert.Contains("labItem: Cross on UIWidget[5][7]", shown);
        Assert.Contains("labDoor: Blue Door on UIWidget[4][4]", shown);
        Assert.Contains("labDoor: Red Door on UIWidget[6][4]", shown);
        Assert.Contains("labNpc: Old Man on UIWidget[2][3]", shown);
        Assert.Contains("labRole: slime on UIWidget[8][2]", shown);
        Assert.Contains("labRole: bat on UIWidget[10][3]", shown);
        // The hero panel.
        Assert.Contains("labLv: 1", shown);
        // These starting stats feed the damage checks below; attack 20 against the slime's defence
        // 2 gives the 18 of a green hit.
        Assert.Contains("labHp: 200/200", shown);
        Assert.Contains("labAtk: 20", shown);
        Assert.Contains("labDef: 10", shown);
        Assert.Contains("labExp: 0/50", shown);
        // 11 x 8 tiles: UIWidget[0..10][0..7].
        Assert.Contains("[host] nothing clickable named UIWidget[11][0]", output);
        Assert.Contains("[host] nothing clickable named UIWidget[0][8]", output);
    }

    /// <summary>
    /// The waits are cumulative. After 0.25 s the hero is one tile up, after 0.58 s two, and by
    /// 1.38 s it stands on [5][3], which puts a step at roughly 0.3 s.
    /// </summary>
    [Fact]
    public void WalkingGoesTileByTileFacingEachStepAndANewClickReplacesThePath()
    {
        string output = Run(PlayDriver.NewDataDir(), Play(ToStory, new[]
        {
            "click UIWidget[5][3]", "wait 0.25", "labels", "wait 0.33", "labels", "wait 0.8", "labels",
            // A wall: the other marker, nobody moves.
            "click UIWidget[9][4]", "labels",
            // Left along row 3, replaced on the way by a click back to the right.
            "click UIWidget[0][3]", "wait 0.3", "click UIWidget[7][3]", "wait 3", "labels",
        }));
        // Five `labels` commands give indices 0 to 4, in the order they appear in the command list
        // above.
        List<string> shown = Labels(output);

        // Halfway through the first step, the hero already counts as standing on [5][1] and is
        // still moving, while the marker shows the target tile.
        Assert.Contains("labHero: zhanshi on UIWidget[5][1], facing Up, Move", shown[0]);
        Assert.Contains("labMarker: movable on UIWidget[5][3]", shown[0]);
        Assert.Contains("labHero: zhanshi on UIWidget[5][2], facing Up, Move", shown[1]);
        Assert.Contains("labHero: zhanshi on UIWidget[5][3], facing Up, Idle", shown[2]);
        Assert.Contains("labMarker: unmovable on UIWidget[9][4]", shown[3]);
        // A click on an unreachable tile does not move the hero and does not cancel anything; it
        // only shows the unmovable marker.
        Assert.Contains("labHero: zhanshi on UIWidget[5][3], facing Up, Idle", shown[3]);
        // The hero ends on [7][3] facing Right, not on [0][3], so the second click replaced the
        // leftward path that was already under way.
        Assert.Contains("labHero: zhanshi on UIWidget[7][3], facing Right, Idle", shown[4]);
    }

    [Fact]
    public void ItemsArePickedUpWithATipTheCountRisesUpToTheCapAndGemsRaiseTheStats()
    {
        string output = Run(PlayDriver.NewDataDir(), Play(ToStory, new[]
        {
            // Along row 0 to the left: blue key, yellow key, red gem, then the blue gem.
            "click UIWidget[1][0]", "wait 2", "labels", "click UIWidget[0][0]", "wait 1", "labels",
            // Three small potions to the right; one can hold 2.
            "click UIWidget[8][0]", "wait 4", "labels", "click btnRole", "click btnToItem", "labels",
        }));
        List<string> shown = Labels(output);

        // Each pickup prints a hud tip made of the same text key followed by the item's name and
        // effect.
        Assert.Contains("[hud] k645 Blue Key", output);
        Assert.Contains("[hud] k645 Yellow Key", output);
        Assert.Contains("[hud] k645 Red Gem ATK +3", output);
        Assert.Contains("[hud] k645 Blue Gem DEF +3", output);
        Assert.Contains("labBlueKey: 1", shown[0]);
        Assert.Contains("labYellowKey: 1", shown[0]);
        // 20 + 3 from the red gem; shown[0] follows the walk to [1][0], which passes both keys and
        // the gem.
        Assert.Contains("labAtk: 23", shown[0]);
        Assert.DoesNotContain("labItem: Blue Key", shown[0]);
        Assert.DoesNotContain("labItem: Red Gem", shown[0]);
        // 10 + 3 from the blue gem picked up on [0][0].
        Assert.Contains("labDef: 13", shown[1]);
        Assert.DoesNotContain("labItem: Blue Gem", shown[1]);

        // Splitting on the tip text gives one more piece than there are matches, so the -1 leaves
        // the number of potion tips: 3.
        Assert.Equal(3, output.Split("[hud] k645 Small Potion").Length - 1);
        // All three potions leave the map even though the bag's count checked next stops at 2.
        Assert.DoesNotContain("labItem: Small Potion", shown[2]);
        // The bag: small potions (capped at 2), then the crosses.
        Assert.Contains("labAmount: 2\nlabAmount: 5", shown[3]);
    }

    [Fact]
    public void DoorsNeedTheirKeyAskBeforeOpeningAndCancelLeavesThemShut()
    {
        // Six `labels` commands. The door is tried first without a key, then with the blue key
        // from [3][0] (the walk also passes [2][0]), then walked through, and finally the yellow
        // door at [5][4] is tried from below.
        string output = Run(PlayDriver.NewDataDir(), Play(ToStory, new[]
        {
            "click UIWidget[4][4]", "wait 2", "labels", "click btnCancel", "wait 1",
            "click UIWidget[3][0]", "wait 2", "click UIWidget[2][0]", "wait 1",
            "click UIWidget[4][4]", "wait 3", "labels", "click btnAccept", "wait 2", "labels",
            "click UIWidget[4][5]", "wait 1", "labels",
            "click UIWidget[5][5]", "wait 1", "click UIWidget[5][4]", "wait 1", "labels", "click btnCancel", "wait 1", "labels",
        }));
        List<string> shown = Labels(output);

        // No key: the notice, and the hero stays in front of the door.
        Assert.Contains("labContent: k629", shown[0]);
        // The hero stops on the tile in front of the door and turns toward it. Without a key it
        // does not step onto the door.
        Assert.Contains("labHero: zhanshi on UIWidget[4][3], facing Up, Idle", shown[0]);
        // With the key: the prompt; accept spends the key and the door opens.
        Assert.Contains("labContent: k631", shown[1]);
        // Before accepting, the key is still counted; the prompt does not take it yet.
        Assert.Contains("labBlueKey: 1", shown[1]);
        Assert.Contains("[sound] kaimen_fx", output);
        Assert.Contains("labBlueKey: 0", shown[2]);
        Assert.DoesNotContain("labDoor: Blue Door", shown[2]);
        Assert.Contains("labHero: zhanshi on UIWidget[4][5]", shown[3]);
        // Cancel on the yellow door: key and door stay.
        Assert.Contains("labContent: k631", shown[4]);
        // After cancel no prompt text is left, and the yellow key and the yellow door both stay,
        // as checked next.
        Assert.DoesNotContain("labContent", shown[5]);
        Assert.Contains("labYellowKey: 1", shown[5]);
        Assert.Contains("labDoor: Yellow Door on UIWidget[5][4]", shown[5]);
    }

    [Fact]
    public void TheNpcTellsItsStoryOnceThenItsNormalDialogAndTheMapWaitsMeanwhile()
    {
        // The click on [5][1] comes while the first line of the story is showing. The second click
        // on the NPC comes after the story has ended.
        string output = Run(PlayDriver.NewDataDir(), Play(ToStory, new[]
        {
            "click UIWidget[5][3]", "wait 2", "click UIWidget[2][3]", "wait 1", "labels",
            "click UIWidget[5][1]", "wait 1", "click btnNext", "labels", "click btnNext", "wait 0.5", "labels",
            "click UIWidget[2][3]", "wait 0.5", "labels", "click btnNext", "wait 0.5",
            "click UIWidget[4][3]", "wait 1", "labels",
        }));
        List<string> shown = Labels(output);

        Assert.Contains("labDialog: Old Man: | The master of this place waits upstairs.", shown[0]);
        // The hero walks next to the NPC and turns toward it, so it stands on [3][3] facing Left.
        Assert.Contains("labHero: zhanshi on UIWidget[3][3], facing Left", shown[0]);
        // The click on the map during the dialog did nothing.
        Assert.Contains("labDialog: Old Man: | Doors open with a key of their colour.", shown[1]);
        // The hero is still on [3][3] after the click on [5][1], so that click was dropped while
        // the dialog was open.
        Assert.Contains("labHero: zhanshi on UIWidget[3][3]", shown[1]);
        // Two presses of btnNext end the two-line story.
        Assert.DoesNotContain("labDialog", shown[2]);
        // A second talk skips the story and shows the normal line.
        Assert.Contains("labDialog: Old Man: | Good luck, hero.", shown[3]);
        // After the normal dialog ends, a map click moves the hero again.
        Assert.Contains("labHero: zhanshi on UIWidget[4][3]", shown[4]);
    }

    [Fact]
    public void AnEntranceLeadsToTheLinkedFloorBesideItsEntranceAndSavesTheFloorLeft()
    {
        // The folder is kept so that the save file written on leaving floor 1 can be read
        // afterwards.
        string data = PlayDriver.NewDataDir();
        string output = Run(data, Play(ToStory, new[]
        {
            "click UIWidget[10][0]", "wait 1.8", "labels", "wait 2", "labels",
            "click UIWidget[0][0]", "wait 2", "labels",
        }));
        List<string> shown = Labels(output);

        // Still floor 1 while the screen is dark.
        Assert.Contains("labHero: zhanshi on UIWidget[10][0]", shown[0]);
        // At 1.8 s the transition is still running: the hero stands on the entrance and floor 1's
        // slime is still drawn.
        Assert.Contains("labRole: slime", shown[0]);
        // By 3.8 s floor 2 is drawn, with the hero on [1][0] next to its entrance at [0][0].
        Assert.Contains("labHero: zhanshi on UIWidget[1][0], facing Right, Idle", shown[1]);
        Assert.Contains("labRole: mingbing3 on UIWidget[5][7]", shown[1]);
        Assert.Contains("labItem: EXP x2 on UIWidget[1][7]", shown[1]);
        Assert.DoesNotContain("labRole: slime", shown[1]);
        // And back, facing away from floor 1's entrance.
        Assert.Contains("labHero: zhanshi on UIWidget[9][0], facing Left, Idle", shown[2]);
        // Returning puts the hero on [9][0], one tile left of floor 1's entrance at [10][0], with
        // the slime back in its place.
        Assert.Contains("labRole: slime on UIWidget[8][2]", shown[2]);
        // The floor left is saved without the small potions picked up on the way.
        string save = File.ReadAllText(Path.Combine(data, "Save", "xuzhang.unity3d"));
        // The match includes the JSON quotes, so it only hits a "key" field whose string value is
        // 1.
        Assert.Contains("\"key\":\"1\"", save);
        // The trailing comma limits the match to hashId 7 itself, so ids such as 70 or 71 cannot
        // fail the check.
        Assert.DoesNotContain("\"hashId\":7,", save);
    }

    [Fact]
    public void ComingBackFromTheMainMenuKeepsPickedItemsAndOpenedDoorsAndBringsKilledMonstersBack()
    {
        string data = PlayDriver.NewDataDir();
        // The slime has 50 health and a green hit does 18, so three green hits (54) end the fight
        // before the win tip is accepted.
        string output = Run(data, Play(ToStory, new[]
        {
            "click UIWidget[3][0]", "wait 2", "click UIWidget[4][4]", "wait 2", "click btnAccept", "wait 2",
            "click UIWidget[4][2]", "wait 1", "click UIWidget[8][2]", "wait 2",
        }, IntoTheFight, Repeat(3, GreenHit), new[]
        {
            "wait 2", "click WinerTip/btnAccept", "wait 2", "labels",
            "click btnMainMenu", "wait 5", "click btnXuzhang", "wait 6", "labels",
        }));
        List<string> shown = Labels(output);

        // Right after the win, the slime is gone from the map.
        Assert.DoesNotContain("labRole: slime", shown[0]);
        Assert.DoesNotContain("labItem: Blue Key", shown[1]);
        Assert.DoesNotContain("labDoor: Blue Door", shown[1]);
        Assert.Contains("labDoor: Yellow Door on UIWidget[5][4]", shown[1]);
        // After a trip to the main menu the slime is back, while the key, the blue door and the
        // hero's start tile show what was kept and what was reset.
        Assert.Contains("labRole: slime on UIWidget[8][2]", shown[1]);
        Assert.Contains("labHero: zhanshi on UIWidget[5][0]", shown[1]);
    }

    // ---------------------------------------------------------------------------- talks and fights

    [Fact]
    public void WalkingIntoMonstersPlaysTheirDialogsThenThePromptATriggerStartsItsGuardedFightAndNoHealthOnlyGetsANotice()
    {
        // Three prompts are checked: the slime after its dialog, the bat straight from its trigger
        // tile, and the boss on floor 2 both the first time and a second time.
        string output = Run(PlayDriver.NewDataDir(), Play(ToStory, ToSlime, new[]
        {
            "labels", "click btnNext", "wait 1", "labels", "click btnCancel", "wait 1", "click UIWidget[7][1]", "wait 1", "labels",
            // The bat's trigger: straight to its prompt.
            "click UIWidget[10][1]", "wait 2", "click UIWidget[10][2]", "wait 1", "labels", "click btnCancel", "wait 1",
            // The boss upstairs: its story the first time only.
            "click UIWidget[10][0]", "wait 3", "click UIWidget[5][6]", "wait 4", "click UIWidget[5][7]", "wait 1", "labels",
            "click btnNext", "wait 1", "click btnCancel", "wait 1", "click UIWidget[5][7]", "wait 1", "labels",
        }));
        List<string> shown = Labels(output);

        Assert.Contains("labDialog: Slime: | Blub! Nobody passes the slime!", shown[0]);
        Assert.Contains("labTitle: 史莱姆", shown[1]);
        // The three numbers match the slime's numbers in the battle: 50 health (labMonsterHp
        // 50/50), 15 attack and 2 defence in the damage checks.
        Assert.Contains("labContent: k201:50 | k199:15 | k202:2", shown[1]);
        // Cancel gives the map back.
        Assert.Contains("labHero: zhanshi on UIWidget[7][1]", shown[2]);
        Assert.Contains("labTitle: 蝙蝠", shown[3]);
        // The bat's 80, 60 and 5 match its 0/80 health bar and the 60 - 10 and 20 - 5 used in
        // later damage checks.
        Assert.Contains("labContent: k201:80 | k199:60 | k202:5", shown[3]);
        Assert.DoesNotContain("labDialog", shown[3]);
        Assert.Contains("labDialog: Boss: | So you made it this far. This is where it ends!", shown[4]);
        // The boss's 90, 25 and 5 match its 35/90 health after 55 damage and the 25 - 10 and 20 -
        // 5 used in the skill test.
        Assert.Contains("labContent: k201:90 | k199:25 | k202:5", shown[5]);
        // The second visit goes straight to the prompt; the story has already been told.
        Assert.DoesNotContain("labDialog", shown[5]);

        // Play always refills health before the map takes clicks (main menu, revive), so the test
        // empties it itself once on the map.
        System.Action noHealth = () => MonoSingleton<UserManager>.Instance.SetHealth(0);
        // RunHere runs every step in this process, so the Action placed right after ToStory can
        // set health to 0 before any move. Cast<object>() is needed because RunHere takes a mix of
        // strings and Actions.
        output = PlayDriver.RunHere(PlayDriver.NewDataDir(), ToStory.Cast<object>().Concat(new object[]
        {
            noHealth, "click UIWidget[5][2]", "wait 1", "click UIWidget[8][2]", "wait 2", "click btnNext", "wait 1",
            "labels", "click GenericTip/btnAccept", "click btnCancel", "wait 1", "click UIWidget[7][1]", "wait 1", "labels",
        }).ToArray());
        // The same index scheme restarts with the output of this second run.
        shown = Labels(output);

        // With no health, the fight prompt is replaced by a notice; the monster's numbers do not
        // appear.
        Assert.Contains("labContent: k632", shown[0]);
        Assert.DoesNotContain("labContent: k201", shown[0]);
        // Accepting the notice is reported as hidden: the only way out is btnCancel, which then
        // frees the map.
        Assert.Contains("[host] nothing clickable named GenericTip/btnAccept (hidden)", output);
        Assert.Contains("labHero: zhanshi on UIWidget[7][1]", shown[1]);
    }

    [Fact]
    public void AcceptingFadesIntoTheBattleRoomWithBothFightersBarsAndSkills()
    {
        // The first `labels` comes 0.3 s after accepting, during the fade; the second comes at 1.5
        // s, once the battle room is up.
        string output = Run(PlayDriver.NewDataDir(), Play(ToStory, ToSlime, new[]
        {
            "click btnNext", "wait 1", "click btnAccept", "wait 0.3", "labels", "wait 1.2", "labels",
        }));
        List<string> shown = Labels(output);

        // Fading: the map is still there.
        Assert.Contains("labHero: zhanshi", shown[0]);
        // The room has no map hero label; both fighters are drawn as roles instead.
        string room = shown[1];
        Assert.DoesNotContain("labHero", room);
        Assert.Contains("labRole: zhanshi", room);
        Assert.Contains("labRole: slime", room);
        Assert.Contains("labRoleHp: 200/200", room);
        Assert.Contains("labMonsterHp: 50/50", room);
        Assert.Contains("labRoleLv: Lv1", room);
        Assert.Contains("labFloor: F1", room);
        Assert.Contains("labMonsterName: Lv1", room);
        Assert.Contains("labMonsterIcon: slime", room);
        // At 0% power both skills show their grey icons.
        Assert.Contains("labSkill: chongji_gray\nlabSkill: tiebi_gray", room);
        Assert.Contains("labPower: 0%", room);
        Assert.Contains("[audio] play battleBGM", output);
    }

    [Fact]
    public void PowerButtonsMakeTheHeroAttackWeakerWhenLateAMissedTurnPassesAndThePowerBarFills()
    {
        // Each turn is clicked later than the one before: at once (green), after 1.5 s (yellow),
        // after 3.3 s (red). The last turn is not clicked at all.
        string output = Run(PlayDriver.NewDataDir(), Play(ToStory, ToSlime, IntoTheFight, new[]
        {
            "labels", "click PowerButton[0]", "wait 3.5", "labels",
            "wait 1.5", "labels", "click PowerButton[0]", "wait 3.5", "labels",
            "wait 3.3", "labels", "click PowerButton[0]", "wait 3.5", "labels",
            // No click: the button runs out, the turn passes and the slime strikes.
            "wait 7", "labels",
        }));
        List<string> shown = Labels(output);
        // Every damage number shows as a hud line starting with a minus. Normalizing line ends
        // first keeps them in output order, so hero and monster hits alternate.
        List<string> hits = output.Replace("\r\n", "\n").Split('\n').Where(l => l.StartsWith("[hud] -")).ToList();

        Assert.Contains("labPowerButton: powerGreen", shown[0]);
        // 50 - 18 = 32 for the hero, and 200 - 5 = 195 from the slime's reply.
        Assert.Contains("labMonsterHp: 32/50", shown[1]);
        Assert.Contains("labRoleHp: 195/200", shown[1]);
        // The power gained depends on the colour: 25% for green, then +15 for yellow (40%), then
        // +5 for red (45%).
        Assert.Contains("labPower: 25%", shown[1]);
        Assert.Contains("labPowerButton: powerYellow", shown[2]);
        Assert.Contains("labMonsterHp: 18/50", shown[3]);
        Assert.Contains("labPower: 40%", shown[3]);
        Assert.Contains("labPowerButton: powerRed", shown[4]);
        Assert.Contains("labMonsterHp: 8/50", shown[5]);
        Assert.Contains("labPower: 45%", shown[5]);
        // On the turn with no click the slime's health stays at 8, and its four strikes of 5 have
        // taken 200 down to 180.
        Assert.Contains("labMonsterHp: 8/50", shown[6]);
        Assert.Contains("labRoleHp: 180/200", shown[6]);
        // 20 - 2 green; 16 - 2 yellow; 12 - 2 red; the slime's 15 - 10 each time.
        Assert.Equal(new[] { "[hud] -18", "[hud] -5", "[hud] -14", "[hud] -5", "[hud] -10", "[hud] -5", "[hud] -5" }, hits);
    }

    [Fact]
    public void SkillsWaitForTheirPowerThenStrikeOrStrengthenForTheirTurnsAndTheBossUsesItsSkill()
    {
        // The first skill click comes at 0% power, before any turn. The two green hits then bring
        // power to 50%, enough for skill 1.
        string output = Run(PlayDriver.NewDataDir(), Play(ToStory, ToSlime, IntoTheFight, new[] { "click UISkillButton[0]/goBtn" }, Repeat(2, GreenHit), new[]
        {
            "labels", "click UISkillButton[1]/goBtn", "wait 3.5", "labels",
            // Two turns without a click: the buff counts down and goes.
            "wait 6.5", "labels", "wait 6.5", "labels",
        }));
        List<string> shown = Labels(output);
        List<string> hits = output.Replace("\r\n", "\n").Split('\n').Where(l => l.StartsWith("[hud] -")).ToList();

        // A skill button without enough power refuses the click, and the host reports it as
        // paused.
        Assert.Contains("[host] nothing clickable named UISkillButton[0]/goBtn (paused)", output);
        Assert.Contains("labPower: 50%", shown[0]);
        // With enough power both skills lose their _gray icons.
        Assert.Contains("labSkill: chongji\nlabSkill: tiebi", shown[0]);
        // Strengthened: power spent, the buff shows, and the slime's 15 meets defence 15.
        Assert.Contains("labPower: 0%", shown[1]);
        // Skill 1 spends all 50% of the power and does no damage; the slime's next three strikes
        // show as -0, -0, -5.
        Assert.Contains("labBuff: buff", shown[1]);
        Assert.Contains("labSkill: chongji_gray\nlabSkill: tiebi_gray", shown[1]);
        Assert.Contains("labBuff: buff", shown[2]);
        // The buff lasts through two of the slime's strikes and is gone by the third, which hits
        // for 5 again.
        Assert.DoesNotContain("labBuff", shown[3]);
        Assert.Equal(new[] { "[hud] -18", "[hud] -5", "[hud] -18", "[hud] -5", "[hud] -0", "[hud] -0", "[hud] -5" }, hits);

        // A damage skill on the boss, which strikes with its own skill on every third turn.
        output = Run(PlayDriver.NewDataDir(), Play(ToStory, new[]
        {
            "click UIWidget[10][0]", "wait 3", "click UIWidget[5][6]", "wait 4", "click UIWidget[5][7]", "wait 1",
        }, IntoTheFight, Repeat(2, GreenHit), new[] { "click UISkillButton[0]/goBtn", "wait 3.5", "labels" }));
        // This run fights the boss on floor 2 and uses skill 0 on the third turn.
        hits = output.Replace("\r\n", "\n").Split('\n').Where(l => l.StartsWith("[hud] -")).ToList();

        // Hero 20 - 5 = 15 a click; the skill 15 + 10; the boss 25 - 10 = 15, its skill 15 + 5 on turn 3.
        Assert.Equal(new[] { "[hud] -15", "[hud] -15", "[hud] -15", "[hud] -15", "[hud] -25", "[hud] -20" }, hits);
        // 90 - 15 - 15 - 25 = 35.
        Assert.Contains("labMonsterHp: 35/90", Labels(output)[0]);
        Assert.Contains("labPower: 10%", Labels(output)[0]);
    }

    [Fact]
    public void ABuffStillRunningWhenAFightIsWonIsGoneInTheNextFight()
    {
        // Skill 1 is used on the third turn and the fourth green hit ends the slime fight, so the
        // buff is still running at the win; the bat fight then follows on the same map.
        string output = Run(PlayDriver.NewDataDir(), Play(ToStory, ToSlime, IntoTheFight, Repeat(2, GreenHit), new[] { "click UISkillButton[1]/goBtn", "wait 3.5" }, GreenHit, new[]
        {
            "wait 2", "click WinerTip/btnAccept", "wait 2", "click UIWidget[10][1]", "wait 2", "click UIWidget[10][2]", "wait 1",
            "click btnAccept", "wait 1.5",
        }, Repeat(2, GreenHit)));
        // Only the last four hits belong to the bat fight.
        List<string> hits = output.Replace("\r\n", "\n").Split('\n').Where(l => l.StartsWith("[hud] -")).ToList();

        // The bat fight: hero 20 - 5, the bat 60 - 10, as without the buff.
        Assert.Equal(new[] { "[hud] -15", "[hud] -50", "[hud] -15", "[hud] -50" }, hits.Skip(hits.Count - 4));
    }

    [Fact]
    public void ADoubleHitSkillShowsANumberForEachHit()
    {
        // The menu clicks pick another hero before entering the story, and the bat fight follows
        // with it.
        string output = Run(PlayDriver.NewDataDir(), Play(PlayDriver.FirstStart, new[]
        {
            "click btnCharacter", "click btnRight", "click btnShangChang", "click GenericTip/btnAccept", "wait 0.5",
            "click RoleMenu/btnBack", "click btnXuzhang", "wait 6",
        }, ToBatFight, Repeat(2, GreenHit), new[] { "click UISkillButton[0]/goBtn", "wait 3.5", "labels" }));
        // Skipping the first four hits leaves out the two turns of green hits and the bat's two
        // replies.
        List<string> hits = output.Replace("\r\n", "\n").Split('\n').Where(l => l.StartsWith("[hud] -")).ToList();

        // cike's lianji: two hits of 3 + 24 - 5.
        Assert.Equal(new[] { "[hud] -22", "[hud] -22" }, hits.Skip(4));
        // The two 22s, together with the two clicked hits before them, take the bat's 80 health
        // down to 0.
        Assert.Contains("labMonsterHp: 0/80", Labels(output)[0]);
    }

    [Fact]
    public void WinningCountsTheRewardsRemovesTheMonsterAndCountsTheKill()
    {
        // Three green hits kill the slime. The rewards panel is read 2.1 s after the last turn,
        // and the map after the win tip is accepted.
        string output = Run(PlayDriver.NewDataDir(), Play(ToStory, ToSlime, IntoTheFight, Repeat(3, GreenHit), new[]
        {
            "wait 0.1", "labels", "wait 2", "labels", "click WinerTip/btnAccept", "wait 2", "labels",
            "click btnMainMenu", "wait 5", "click btnMission", "click btnAchievement", "labels",
        }));
        List<string> shown = Labels(output);

        Assert.Contains("[sound] shengli_fx", output);
        // The win gives 20 experience and 10 gold and no level-up.
        Assert.Contains("labExpUp: 20\nlabGlodUp: 10\nlabLvUp: 0", shown[1]);
        Assert.Contains("labExp: 20/50", shown[2]);
        // 500 gold at the start (as after the defeat below) plus the 10 won.
        Assert.Contains("labGlod: 510", shown[2]);
        Assert.DoesNotContain("labRole: slime", shown[2]);
        // The hero stays on [7][2], the tile from which it walked into the slime on [8][2].
        Assert.Contains("labHero: zhanshi on UIWidget[7][2]", shown[2]);
        // The kill counts: the achievement "Defeat a monster" is done.
        Assert.Contains("Defeat a monster", shown[3]);
        Assert.Contains("labStep: 1/1", shown[3]);
        Assert.Contains("labState: Finished", shown[3]);
    }

    [Fact]
    public void LosingPlaysTheBadEndOnceThenACrossRevivesOrTheGameGoesBackToTheMainMenu()
    {
        string data = PlayDriver.NewDataDir();
        // Nothing is clicked in the 30 s waits, so the bat's strikes of 60 - 10 = 50 take the 200
        // health down in four turns.
        string output = Run(data, Play(ToStory, ToBatFight, new[]
        {
            "wait 30", "labels", "click LoserTip/btnAccept", "wait 2", "labels", "click btnNext", "wait 1", "labels",
            "click btnAccept", "wait 1", "labels", "click UIWidget[9][1]", "wait 1", "labels",
            // Again: no bad end this time; cancel the revive.
            "click UIWidget[10][2]", "wait 1", "click btnAccept", "wait 1.5", "wait 30",
            "click LoserTip/btnAccept", "wait 2", "labels", "click btnCancel", "wait 5", "labels", "quit",
        }));
        List<string> shown = Labels(output);

        // shown[0] is the defeat panel, with the hero's health at 0.
        Assert.Contains("labLose: Defeated", shown[0]);
        Assert.Contains("labRoleHp: 0/200", shown[0]);
        Assert.Contains("[sound] shibai_fx", output);
        Assert.Contains("labDialog: Bat: | Too slow, hero. Come back stronger.", shown[1]);
        Assert.Contains("labContent: k633", shown[2]);
        // Accepting the revive refills health to full on the map.
        Assert.Contains("labHp: 200/200", shown[3]);
        Assert.Contains("labHero: zhanshi on UIWidget[9][1]", shown[4]);
        // In the second defeat the bad-end dialog does not play again; the revive prompt comes at
        // once.
        Assert.DoesNotContain("labDialog", shown[5]);
        Assert.Contains("labContent: k633", shown[5]);
        // Cancelling the revive leads to the main menu, with no hero label and the gold unchanged.
        Assert.Contains("labGlod: 500", shown[6]);
        Assert.DoesNotContain("labHero", shown[6]);
        // The bag had 5 crosses (see the bag test), and the accepted revive used one.
        Assert.Contains("{\"hashId\":1100,\"amount\":4}", File.ReadAllText(Path.Combine(data, "Save", "Items", "own.unity3d")));

        // A player without crosses goes back to the main menu after the defeat.
        string own = Path.Combine(data, "Save", "Items", "own.unity3d");
        // Setting the cross count in the save to 0 fakes a player with no crosses; the same data
        // folder is then used again.
        File.WriteAllText(own, File.ReadAllText(own).Replace("{\"hashId\":1100,\"amount\":4}", "{\"hashId\":1100,\"amount\":0}"));
        // No FirstStart here, since this folder has already been through the first start.
        output = Run(data, Play(new[] { "wait 6", "click btnXuzhang", "wait 6" }, ToBatFight, new[]
        {
            "wait 30", "click LoserTip/btnAccept", "wait 5", "labels",
        }));
        // With no crosses, the revive prompt is skipped and the game returns to the main menu.
        Assert.DoesNotContain("labContent: k633", output);
        Assert.Contains("labGlod: 500", Labels(output)[0]);
        Assert.DoesNotContain("labHero", Labels(output)[0]);
    }

    [Fact]
    public void KillingTheBossClearsTheStageWithDoubledRewardsAndOpensTheStageMenu()
    {
        string data = PlayDriver.NewDataDir();
        // After its attack, the boss is back where it stood.
        UnityEngine.Transform boss = null;
        // Runs in this process after the first turn and checks that the boss's transform and its
        // first child are back in the same place. Keeping the boss in `boss` lets the test prove
        // further down that this step actually ran.
        System.Action bossStands = () =>
        {
            boss = BattleController.Instance.rightLocationBoss;
            Assert.Equal(boss.position, boss.GetChild(0).position);
        };
        // One green hit before the check and five after make six hits of 15, the boss's 90 health.
        // The slime fight afterwards checks the power bar after its first hit.
        string output = PlayDriver.RunHere(data, Play(ToStory, new[]
        {
            // Floor 2: the EXP x2 and Gold x2 first, then the boss.
            "click UIWidget[10][0]", "wait 3", "click UIWidget[1][7]", "wait 5", "click UIWidget[9][7]", "wait 4",
            "click UIWidget[5][6]", "wait 3", "click UIWidget[5][7]", "wait 1",
        }, IntoTheFight, GreenHit).Cast<object>().Append(bossStands).Concat(Play(Repeat(5, GreenHit), new[]
        {
            "wait 2", "labels", "click WinerTip/btnAccept", "wait 2", "labels", "click btnNext", "wait 6", "labels",
            // Power clicked while the bar was full is not carried into the next scene's fights.
            "click StageMenu/btnBack", "wait 1", "click btnXuzhang", "wait 6",
        }, ToSlime, IntoTheFight, GreenHit, new[] { "labels" })).ToArray());
        List<string> shown = Labels(output);

        Assert.Contains("[hud] k645 EXP x2", output);
        Assert.Contains("[hud] k645 Gold x2", output);
        // The items picked up first double the rewards, and the experience gained is enough for
        // two level-ups.
        Assert.Contains("labExpUp: 200\nlabGlodUp: 200\nlabLvUp: 2", shown[0]);
        Assert.Contains("labLv: 3", shown[1]);
        Assert.Contains("labDialog: Boss: | Impossible... how could I lose?", shown[1]);
        Assert.Contains("labTitle: Stages", shown[2]);
        // 500 + 200 gold.
        Assert.Contains("labGlod: 700", shown[2]);
        Assert.Contains("\"ACHIEVEMENT_ID_BOSS_1\": 1", File.ReadAllText(Path.Combine(data, "playerprefs.json")));
        // Not null only if the Action step ran inside the fight.
        Assert.NotNull(boss);
        // One green hit gives exactly 25%, as in a new fight, so none of the power from the boss
        // fight was carried over.
        Assert.Contains("labPower: 25%", shown[3]);
    }

    // ---------------------------------------------------------------------------- the bag

    [Fact]
    public void APotionFromTheBagHealsAHurtHeroAndDoesNothingAtFullHealth()
    {
        // Walking to [8][0] picks up the row's small potions. The hero then moves to [8][1] and
        // walks into the slime on [8][2], and three green hits win the fight.
        string output = Run(PlayDriver.NewDataDir(), Play(ToStory, new[]
        {
            "click UIWidget[8][0]", "wait 2", "click UIWidget[8][1]", "wait 1", "click UIWidget[8][2]", "wait 1",
        }, IntoTheFight, Repeat(3, GreenHit), new[]
        {
            "wait 2", "click WinerTip/btnAccept", "wait 2",
            "click btnRole", "click btnToItem", "labels", "click UIItemInBag[0]", "labels", "click UIItemInBag[0]", "labels",
            "click RoleMenu/btnBack", "labels", "click UIWidget[7][1]", "wait 1", "labels",
        }));
        List<string> shown = Labels(output);

        // The slime struck twice for 5 before dying, so the hero has 190. The newline keeps the
        // match to the bag's plain number, not the panel's "190/200".
        Assert.Contains("labHp: 190\n", shown[0]);
        Assert.Contains("labAmount: 2\nlabAmount: 5", shown[0]);
        // A quarter of 200 heals the 10 lost; one potion is gone.
        Assert.Contains("labHp: 200\n", shown[1]);
        // The potion count drops from 2 to 1; the crosses stay at 5.
        Assert.Contains("labAmount: 1\nlabAmount: 5", shown[1]);
        // Full health: nothing happens.
        Assert.Contains("labAmount: 1\nlabAmount: 5", shown[2]);
        // Back on the map: the panel shows it and the map takes clicks again.
        Assert.Contains("labHp: 200/200", shown[3]);
        // After the bag closes, the hero moves from [8][1] to [7][1], so map clicks are taken
        // again.
        Assert.Contains("labHero: zhanshi on UIWidget[7][1]", shown[4]);
    }
}
