using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Classic mode, played from the start as a player does: main menu, btnJDMS, Loading,
/// ClassicMode on the classic map (src/Resources/jingdianban.json, two floors) with the bundled run
/// (classic.json: hp 1000, atk 10, def 10). Floor 1, x across and y up, the hero starting at (5,0):
///   y6  book(1,6)  entrance(5,6)      red gem(9,6)
///   y5  shoe(1,5)  .                  bat(9,5)
///   y4  red key    .                  .
///   y3  slime(1,3) yellow door(5,3)   blue door(9,3)
///   y2  corridor (1,2) .. (9,2)
///   y1  red gem(1,1) yellow key(3,1) blue key(5,1) potion(7,1) blue gem(9,1)
/// Floor 2: the entrance (5,6) down, the corridor y5 with the NPC (1,5) and a blue gem (9,5), the
/// red door (5,4) and huolong (5,2). Then the rules GameController2 rests on.
/// </summary>
public class ClassicTests
{
    /// <summary>A first start, through the logo, the download and the cartoon, into classic mode.</summary>
    static readonly string[] ToClassic = PlayDriver.FirstStart.Concat(new[] { "click btnJDMS", "wait 10" }).ToArray();

    /// <summary>Plays classic mode from a fresh start, then the steps; returns all that was printed.</summary>
    static string Play(params object[] steps)
    {
        List<object> all = new List<object>(ToClassic);
        all.AddRange(steps);
        return PlayDriver.RunHere(PlayDriver.NewDataDir(), all.ToArray());
    }

    /// <summary>The lines ("name: text") the index-th `labels` printed; a negative index counts from the end.</summary>
    static List<string> Labels(string output, int index)
    {
        List<string> blocks = PlayDriver.Labels(output);
        string block = blocks[index < 0 ? blocks.Count + index : index];
        return block.Split('\n').Where(line => line.Length > 0 && !line.StartsWith("[")).ToList();
    }

    /// <summary>The text of the first label of that name, or null.</summary>
    static string Lab(List<string> block, string name)
    {
        foreach (string line in block)
        {
            if (line.StartsWith(name + ": "))
            {
                return line.Substring(name.Length + 2);
            }
        }
        return null;
    }

    /// <summary>In a list of rows (UIMonsterInfo), the label of that name in the row whose labName is rowName.</summary>
    static string RowLab(List<string> block, string rowName, string name)
    {
        int i = block.IndexOf("labName: " + rowName);
        Assert.True(i >= 0, "no row " + rowName);
        for (i++; i < block.Count && !block[i].StartsWith("labName: "); i++)
        {
            if (block[i].StartsWith(name + ": "))
            {
                return block[i].Substring(name.Length + 2);
            }
        }
        return null;
    }

    static bool Shows(List<string> block, string line)
    {
        return block.Contains(line);
    }

    static string HeroTile(List<string> block)
    {
        string hero = Lab(block, "labHero");
        Assert.NotNull(hero);
        return hero.Substring(0, hero.IndexOf(','));
    }

    static GameController2 G2()
    {
        return UnityEngine.Object.FindObjectOfType<GameController2>();
    }

    // ------------------------------------------------------------------------------------- jobs

    [Fact]
    public void NewRun_StartsOnTheFirstFloorAtTheStartTileWithTheBundledRun()
    {
        ClassicModeData run = null;
        Assert.True(SaveOrLoad.Load("classic", true, ref run));
        UserProfile profile = null;
        Assert.True(SaveOrLoad.Load("profile", true, ref profile));

        List<string> l = Labels(Play("labels", "quit"), -1);

        Assert.Equal("zhanshi on UIWidget[5][0]", HeroTile(l));
        Assert.Equal(run.hp.ToString(), Lab(l, "labHp"));
        Assert.Equal(run.atk.ToString(), Lab(l, "labAtk"));
        Assert.Equal(run.def.ToString(), Lab(l, "labDef"));
        Assert.Equal(run.lv.ToString(), Lab(l, "labLv"));
        Assert.Equal(run.exp.ToString(), Lab(l, "labExp"));
        Assert.Equal(run.glod.ToString(), Lab(l, "labGlod"));
        Assert.Equal(profile.diamond.ToString(), Lab(l, "labDiamond"));
        Assert.Equal(run.blue.ToString(), Lab(l, "labBlueKey"));
        Assert.Equal(run.yellow.ToString(), Lab(l, "labYellowKey"));
        Assert.Equal(run.red.ToString(), Lab(l, "labRedKey"));
        Assert.Equal("F" + run.lastFloor, Lab(l, "labFloor"));
        Assert.Equal("F1", Lab(l, "labFloor"));
        Assert.True(Shows(l, "labRole: slime on UIWidget[1][3]"));
    }

    [Fact]
    public void ASavedFloorWithAStatueIsDrawnWhole()
    {
        // A later start reads the saved map, here with a DengZhu statue (type 9) at (9,4).
        string data = PlayDriver.NewDataDir();
        PlayDriver.Run(data, PlayDriver.FirstStart);
        MapDataInfo map = null;
        Assert.True(SaveOrLoad.Load("jingdianban", true, ref map));
        map.mapDataList[0].nodeDatas[9, 4].typeId = 9;
        map.mapDataList[0].nodeDatas[9, 4].hashId = 1;
        SaveOrLoad.Save(Path.Combine(data, "Save/jingdianban.unity3d"), map);

        List<string> l = Labels(PlayDriver.Run(data, "wait 6", "click btnJDMS", "wait 10", "labels"), -1);

        Assert.Equal("zhanshi on UIWidget[5][0]", HeroTile(l));
        Assert.True(Shows(l, "labRole: bat on UIWidget[9][5]"));
    }

    [Fact]
    public void Walking_FollowsClicksAndIgnoresThemWhileAMenuAFightOrAFloorChangeRuns()
    {
        string output = Play(
            "click UIWidget[3][2]", "wait 2", "labels",
            // The shop is open: a tile click is dropped.
            "click btnShop", "click UIWidget[8][2]", "wait 3", "click pnlShop/btnBack", "labels",
            // The slime fight runs from 1.3 s to about 6 s: a click during it is dropped.
            "click UIWidget[1][3]", "wait 2", "click UIWidget[8][2]", "wait 6", "labels",
            "click UIWidget[8][2]", "wait 3", "labels",
            // Upstairs: during the fade the buttons are dropped too.
            "click UIWidget[3][1]", "wait 3", "click UIWidget[5][3]", "wait 3",
            "click UIWidget[5][6]", "wait 1.6", "click btnShop", "labels", "wait 2", "labels",
            "quit");

        Assert.Equal("zhanshi on UIWidget[3][2]", HeroTile(Labels(output, 0)));
        Assert.Equal("zhanshi on UIWidget[3][2]", HeroTile(Labels(output, 1)));
        List<string> afterFight = Labels(output, 2);
        Assert.Equal("zhanshi on UIWidget[1][2]", HeroTile(afterFight));
        Assert.Null(Lab(afterFight, "labMonsterHp"));
        Assert.Equal("zhanshi on UIWidget[8][2]", HeroTile(Labels(output, 3)));
        Assert.Null(Lab(Labels(output, 4), "labGoods"));
        Assert.Equal("F2", Lab(Labels(output, 5), "labFloor"));
        Assert.Null(Lab(Labels(output, 5), "labGoods"));
    }

    [Fact]
    public void Items_ChangeTheRunAndEmptyTheirTiles()
    {
        string output = Play(
            "click UIWidget[1][1]", "wait 3", "labels",
            "click UIWidget[9][1]", "wait 4", "click UIWidget[3][1]", "wait 3", "click UIWidget[7][1]", "wait 3", "labels",
            "click UIWidget[1][3]", "wait 8", "click UIWidget[1][6]", "wait 3", "labels",
            "quit");

        // On the way the hero takes the blue key (5,1); then the red gem.
        List<string> a = Labels(output, 0);
        Assert.Equal("1", Lab(a, "labBlueKey"));
        Assert.Equal("13", Lab(a, "labAtk"));
        Assert.False(Shows(a, "labItem: Red Gem on UIWidget[1][1]"));
        Assert.False(Shows(a, "labItem: Blue Key on UIWidget[5][1]"));

        // Blue gem, yellow key, potion (+ its rateGet).
        List<string> b = Labels(output, 1);
        Assert.Equal("13", Lab(b, "labDef"));
        Assert.Equal("1", Lab(b, "labYellowKey"));
        Assert.True(int.Parse(Lab(b, "labHp")) > 1000);
        Assert.False(Shows(b, "labItem: Small Potion on UIWidget[7][1]"));
        Assert.False(Shows(b, "labItem: Yellow Key on UIWidget[3][1]"));

        // Past the slime: red key, shoes and book; their icons turn active.
        List<string> c = Labels(output, 2);
        Assert.Equal("1", Lab(c, "labRedKey"));
        Assert.Equal("shoe_active", Lab(c, "labShoe"));
        Assert.Equal("book_active", Lab(c, "labBook"));
        Assert.Equal("zhanshi on UIWidget[1][6]", HeroTile(c));
        Assert.False(Shows(c, "labItem: Flying Shoes on UIWidget[1][5]"));
        Assert.False(Shows(c, "labItem: Holy Book on UIWidget[1][6]"));
    }

    [Fact]
    public void Doors_OpenWithAKeyOfTheirColourElseTheHeroStays()
    {
        string output = Play(
            // With only the blue key (taken at (5,1)) the yellow door stays shut.
            "click UIWidget[5][3]", "wait 3", "labels",
            "click UIWidget[3][1]", "wait 3", "click UIWidget[5][3]", "wait 3", "labels",
            "click UIWidget[5][5]", "wait 3", "labels",
            "quit");

        List<string> shut = Labels(output, 0);
        Assert.Equal("zhanshi on UIWidget[5][2]", HeroTile(shut));
        Assert.True(Shows(shut, "labDoor: Yellow Door on UIWidget[5][3]"));
        Assert.Equal("1", Lab(shut, "labBlueKey"));

        List<string> open = Labels(output, 1);
        Assert.Equal("zhanshi on UIWidget[5][2]", HeroTile(open));
        Assert.False(Shows(open, "labDoor: Yellow Door on UIWidget[5][3]"));
        Assert.Equal("0", Lab(open, "labYellowKey"));
        Assert.Equal("1", Lab(open, "labBlueKey"));

        Assert.Equal("zhanshi on UIWidget[5][5]", HeroTile(Labels(output, 2)));
    }

    [Fact]
    public void Monsters_TheBeatableOneIsFoughtAtOnceTheOtherLeftAlone()
    {
        string output = Play(
            "click UIWidget[1][3]", "wait 3", "labels", "wait 1", "labels", "wait 4", "labels",
            // bat (60 hp, 60 atk, 12 def) is out of reach for atk 10: the hero stops before it.
            "click UIWidget[9][3]", "wait 4", "click UIWidget[9][5]", "wait 5", "labels",
            "click btnTitle", "wait 1", "click btnAccept", "wait 12", "click btnGameCenter", "wait 1",
            "quit");

        // Both bars follow each turn.
        List<string> turn1 = Labels(output, 0);
        List<string> turn2 = Labels(output, 1);
        Assert.NotNull(Lab(turn1, "labMonsterBar"));
        Assert.NotNull(Lab(turn1, "labHeroBar"));
        Assert.True(int.Parse(Lab(turn2, "labMonsterHp")) < int.Parse(Lab(turn1, "labMonsterHp")));
        Assert.True(int.Parse(Lab(turn2, "labHeroHp")) < int.Parse(Lab(turn1, "labHeroHp")));
        Assert.NotEqual(Lab(turn1, "labMonsterBar"), Lab(turn2, "labMonsterBar"));

        // slime (50 hp, 20 atk, 2 def): 7 hits of 8, 6 of 10 back; 10 gold, 5 exp.
        List<string> won = Labels(output, 2);
        Assert.False(Shows(won, "labRole: slime on UIWidget[1][3]"));
        Assert.Null(Lab(won, "labMonsterHp"));
        Assert.Equal("940", Lab(won, "labHp"));
        Assert.Equal("10", Lab(won, "labGlod"));
        Assert.Equal("5", Lab(won, "labExp"));

        List<string> refused = Labels(output, 3);
        Assert.Equal("zhanshi on UIWidget[9][4]", HeroTile(refused));
        Assert.True(Shows(refused, "labRole: bat on UIWidget[9][5]"));
        Assert.Equal("940", Lab(refused, "labHp"));

        Assert.Contains("[leaderboard] LEADERBOARD_ID_HP 940", output);
        Assert.Contains("[leaderboard] LEADERBOARD_ID_ATK 10", output);
        Assert.Contains("[leaderboard] LEADERBOARD_ID_DEF 10", output);
    }

    [Fact]
    public void Monsters_RewardsDoubleWithTheExpAndGoldItems()
    {
        string output = Play(
            (Action)(() =>
            {
                MonoSingleton<UserManager>.Instance.UpdateItemNumber(Def.EXPx2, 1);
                MonoSingleton<UserManager>.Instance.UpdateItemNumber(Def.GLODx2, 1);
            }),
            "click UIWidget[1][3]", "wait 8", "labels", "quit");

        List<string> l = Labels(output, -1);
        Assert.Equal("20", Lab(l, "labGlod"));
        Assert.Equal("10", Lab(l, "labExp"));
    }

    [Fact]
    public void Monsters_BeatingHuolongLeadsToTheEndScreen()
    {
        // Both gems and a level (bought with the slime's exp) make huolong (100 hp, 60 atk, 15 def)
        // beatable: atk 20, def 20.
        string output = Play(
            "click UIWidget[1][1]", "wait 3", "click UIWidget[9][1]", "wait 4",
            "click UIWidget[1][3]", "wait 8",
            "click btnShop", "click btnBuyLv", "click pnlShop/btnBack",
            "click UIWidget[1][4]", "wait 2", "click UIWidget[3][1]", "wait 4",
            "click UIWidget[5][3]", "wait 4", "click UIWidget[5][6]", "wait 5",
            "click UIWidget[5][4]", "wait 2", "click UIWidget[5][2]", "wait 20", "labels",
            "quit");

        List<string> l = Labels(output, -1);
        Assert.Equal("[picture classicEnd]", Lab(l, "texEnd"));
    }

    [Fact]
    public void Entrances_ChangeTheFloorAndUnlockIt()
    {
        List<string> unlocked = null;
        string saved = null;
        string output = Play(
            "click UIWidget[3][1]", "wait 3", "click UIWidget[5][3]", "wait 3",
            "click UIWidget[5][6]", "wait 4", "labels",
            (Action)(() =>
            {
                unlocked = new List<string>(G2().data.unlockFloors);
                ClassicModeData onDisk = null;
                Assert.True(SaveOrLoad.Load(Aho.GetPlatformPath2() + "Save/Classic/data.unity3d", false, ref onDisk));
                saved = onDisk.lastFloor + " " + onDisk.lastX + "," + onDisk.lastY;
            }),
            "click UIWidget[5][6]", "wait 4", "labels",
            "quit");

        List<string> up = Labels(output, 0);
        Assert.Equal("F2", Lab(up, "labFloor"));
        Assert.Equal("zhanshi on UIWidget[5][5]", HeroTile(up));
        Assert.True(Shows(up, "labRole: huolong on UIWidget[5][2]"));
        Assert.Equal(new[] { "1", "2" }, unlocked);
        Assert.Equal("2 5,5", saved);

        List<string> down = Labels(output, 1);
        Assert.Equal("F1", Lab(down, "labFloor"));
        Assert.Equal("zhanshi on UIWidget[5][5]", HeroTile(down));
    }

    [Fact]
    public void Shop_PaysAndRaisesOrRefuses()
    {
        UserProfile profile = null;
        Assert.True(SaveOrLoad.Load("profile", true, ref profile));
        string output = Play(
            "click btnShop", "labels",
            // 0 gold: nothing changes (the panel is refreshed by the next purchase).
            "click btnBuyHp", "click btnBuyGlod", "labels",
            "click btnBuyHp", "click btnBuyAtk", "click btnBuyBlueKey", "labels",
            "click pnlShop/btnBack", "labels",
            "click UIWidget[1][3]", "wait 8",
            "click btnShop", "click btnBuyLv", "labels",
            (Action)(() =>
            {
                G2().data.lv = 100;
                G2().data.exp = 100;
            }),
            "click btnBuyLv", "click btnBuyHp", "labels",
            "quit");

        Assert.NotNull(Lab(Labels(output, 0), "labGoods"));

        // The diamond buys 50 gold; hp +100 was refused at 0 gold.
        List<string> a = Labels(output, 1);
        Assert.Equal("1000", Lab(a, "labHp"));
        Assert.Equal("50", Lab(a, "labGlod"));
        Assert.Equal((profile.diamond - 1).ToString(), Lab(a, "labDiamond"));

        List<string> b = Labels(output, 2);
        Assert.Equal("1100", Lab(b, "labHp"));
        Assert.Equal("12", Lab(b, "labAtk"));
        Assert.Equal("1", Lab(b, "labBlueKey"));
        Assert.Equal("10", Lab(b, "labGlod"));

        Assert.Null(Lab(Labels(output, 3), "labGoods"));

        // After the slime: 5 exp buys a level, +7 atk/def and +1000 hp (the blue key was bought).
        List<string> c = Labels(output, 4);
        Assert.Equal("2", Lab(c, "labLv"));
        Assert.Equal("19", Lab(c, "labAtk"));
        Assert.Equal("17", Lab(c, "labDef"));
        Assert.Equal("0", Lab(c, "labExp"));
        Assert.Equal(1100 - 40 + 1000, int.Parse(Lab(c, "labHp")));

        // At level 100 a level is refused; the exp stays.
        List<string> d = Labels(output, 5);
        Assert.Equal("100", Lab(d, "labLv"));
        Assert.Equal("100", Lab(d, "labExp"));
    }

    [Fact]
    public void ShoeTeleportsToUnlockedFloors_BookShowsTheFloorsMonsters()
    {
        string output = Play(
            "click UIWidget[1][3]", "wait 8", "click UIWidget[1][6]", "wait 3",
            "click btnBook", "labels", "click pnlBook/btnBack",
            "click UIWidget[3][1]", "wait 5", "click UIWidget[5][3]", "wait 3",
            "click UIWidget[5][6]", "wait 4",
            "click btnShoe", "labels",
            "click btnF1", "wait 1", "labels",
            "click btnShoe", "click btnF1", "labels",
            "click btnShoe", "click pnlTransmit/btnBack", "labels",
            "click UIWidget[5][4]", "wait 1", "labels",
            "quit");

        // Floor 1 holds only bat now, out of reach: "???".
        List<string> book = Labels(output, 0);
        Assert.Equal("蝙蝠", Lab(book, "labName"));
        Assert.Equal("60", RowLab(book, "蝙蝠", "labAtk"));
        Assert.Equal("???", RowLab(book, "蝙蝠", "labDown"));

        List<string> floors = Labels(output, 1);
        Assert.True(Shows(floors, "labName: F1"));
        Assert.True(Shows(floors, "labName: F2"));

        // Teleported next to floor 1's entrance, recorded.
        List<string> moved = Labels(output, 2);
        Assert.Equal("F1", Lab(moved, "labFloor"));
        Assert.Equal("zhanshi on UIWidget[5][5]", HeroTile(moved));
        Assert.Null(Lab(moved, "labName"));

        // The floor it is on: refused, the menu closes; back closes it too.
        Assert.Equal("F1", Lab(Labels(output, 3), "labFloor"));
        Assert.Null(Lab(Labels(output, 3), "labName"));
        Assert.Null(Lab(Labels(output, 4), "labName"));
        Assert.Equal("zhanshi on UIWidget[5][4]", HeroTile(Labels(output, 5)));
    }

    [Fact]
    public void Title_AsksThenBackToTheMainMenu_ReenteringRestoresTheRun()
    {
        string output = Play(
            "click UIWidget[3][1]", "wait 3", "click UIWidget[5][3]", "wait 3",
            "click UIWidget[5][6]", "wait 4", "click UIWidget[2][5]", "wait 2",
            "click btnTitle", "wait 1", "labels", "click btnCancel", "wait 1",
            "click UIWidget[3][5]", "wait 1", "labels",
            "click btnTitle", "wait 1", "click btnAccept", "wait 12",
            "click btnJDMS", "wait 10", "labels",
            "click UIWidget[5][6]", "wait 4", "labels",
            "quit");

        List<string> asked = Labels(output, 0);
        Assert.NotNull(Lab(asked, "labContent"));

        List<string> before = Labels(output, 1);
        Assert.Null(Lab(before, "labContent"));
        Assert.Equal("zhanshi on UIWidget[3][5]", HeroTile(before));

        List<string> again = Labels(output, 2);
        Assert.Equal("F2", Lab(again, "labFloor"));
        Assert.Equal("zhanshi on UIWidget[3][5]", HeroTile(again));
        Assert.Equal(Lab(before, "labHp"), Lab(again, "labHp"));
        Assert.Equal("1", Lab(again, "labBlueKey"));
        Assert.Equal("0", Lab(again, "labYellowKey"));

        // Floor 1 as it was left: keys taken, the yellow door open.
        List<string> down = Labels(output, 3);
        Assert.Equal("F1", Lab(down, "labFloor"));
        Assert.False(Shows(down, "labDoor: Yellow Door on UIWidget[5][3]"));
        Assert.False(Shows(down, "labItem: Blue Key on UIWidget[5][1]"));
        Assert.True(Shows(down, "labDoor: Blue Door on UIWidget[9][3]"));
    }

    // ------------------------------------------------------------------------------------ rules

    [Fact]
    public void Rules_ADoorTakesOnlyTheKeyCounterOfItsColour()
    {
        string output = Play(
            "click UIWidget[9][2]", "wait 3",
            (Action)(() =>
            {
                G2().data.blue = 0;
                G2().data.yellow = 2;
                G2().data.red = 2;
            }),
            "click UIWidget[9][3]", "wait 2", "labels",
            (Action)(() => G2().data.blue = 2),
            "click UIWidget[9][3]", "wait 2", "labels",
            "quit");

        List<string> shut = Labels(output, 0);
        Assert.True(Shows(shut, "labDoor: Blue Door on UIWidget[9][3]"));
        Assert.Equal("zhanshi on UIWidget[9][2]", HeroTile(shut));

        List<string> open = Labels(output, 1);
        Assert.False(Shows(open, "labDoor: Blue Door on UIWidget[9][3]"));
        Assert.Equal("1", Lab(open, "labBlueKey"));
        Assert.Equal("2", Lab(open, "labYellowKey"));
        Assert.Equal("2", Lab(open, "labRedKey"));
    }

    [Fact]
    public void Rules_NpcAndEventTilesBlockTheWay()
    {
        string output = Play(
            (Action)(() =>
            {
                NodeData evt = MapData.current.nodeDatas[3, 2];
                evt.typeId = 7;
                evt.hashId = 1;
                NodeData npc = MapData.current.nodeDatas[7, 2];
                npc.typeId = 6;
                npc.hashId = 1;
            }),
            "click UIWidget[1][2]", "wait 3", "labels",
            "click UIWidget[9][2]", "wait 3", "labels",
            "quit");

        Assert.Equal("zhanshi on UIWidget[4][2]", HeroTile(Labels(output, 0)));
        Assert.Equal("zhanshi on UIWidget[6][2]", HeroTile(Labels(output, 1)));
    }

    [Fact]
    public void Rules_ItemsByHashId()
    {
        int[] rate = new int[8];
        ClassicModeData before = null;
        ClassicModeData after = null;
        // Every classic item laid on the corridor (2..9, 2), then walked over in one go.
        int[] ids = { Def.LanYaoShi, Def.HuangYaoShi, Def.HongYaoShi, Def.HongBaoShi, Def.LanBaoShi,
                      Def.DaShengMingYaoShui, Def.ChaoJiShengMingYaoShui, Def.XiaoShengMingYaoShi };
        string output = Play(
            "click UIWidget[1][2]", "wait 3",
            (Action)(() =>
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    NodeData nd = MapData.current.nodeDatas[2 + i, 2];
                    nd.typeId = 3;
                    nd.hashId = ids[i];
                    ItemProfile p = null;
                    Assert.True(MonoSingleton<GlobalManager>.Instance.itemMgr.GetProfile(ids[i], out p));
                    rate[i] = p.rateGet;
                }
                before = Copy(G2().data);
            }),
            "click UIWidget[9][2]", "wait 4",
            (Action)(() =>
            {
                after = Copy(G2().data);
                for (int i = 0; i < ids.Length; i++)
                {
                    Assert.Equal(0, MapData.current.nodeDatas[2 + i, 2].typeId);
                }
            }),
            "quit");

        Assert.Equal(before.blue + 1, after.blue);
        Assert.Equal(before.yellow + 1, after.yellow);
        Assert.Equal(before.red + 1, after.red);
        Assert.Equal(before.atk + 3, after.atk);
        Assert.Equal(before.def + 3, after.def);
        Assert.Equal(before.hp + rate[5] + rate[6] + rate[7], after.hp);
    }

    static ClassicModeData Copy(ClassicModeData d)
    {
        ClassicModeData c = new ClassicModeData();
        c.hp = d.hp;
        c.atk = d.atk;
        c.def = d.def;
        c.red = d.red;
        c.blue = d.blue;
        c.yellow = d.yellow;
        c.shoe = d.shoe;
        c.book = d.book;
        return c;
    }

    [Fact]
    public void Rules_AFightStartsOnlyWhenTheBookPromisesAWin()
    {
        // slime: 50 hp, 20 atk, 2 def. Hero atk 10, def 10: 8 a hit, 10 back; the book expects
        // 10 * (50 / 8) = 60, and the real fight costs 6 hits = 60.
        string output = Play(
            "click UIWidget[1][2]", "wait 3",
            (Action)(() =>
            {
                G2().data.book = 1;
                G2().data.hp = 60;
            }),
            "click btnBook", "labels", "click pnlBook/btnBack",
            "click UIWidget[1][3]", "wait 6", "labels",
            (Action)(() =>
            {
                G2().data.hp = 1000;
                G2().data.atk = 2;
            }),
            "click UIWidget[1][3]", "wait 6", "labels",
            (Action)(() =>
            {
                G2().data.hp = 61;
                G2().data.atk = 10;
            }),
            "click btnBook", "labels", "click pnlBook/btnBack",
            "click UIWidget[1][3]", "wait 6", "labels",
            "quit");

        Assert.Equal("???", RowLab(Labels(output, 0), "史莱姆", "labDown"));
        // hp 60: no fight.
        Assert.True(Shows(Labels(output, 1), "labRole: slime on UIWidget[1][3]"));
        Assert.Null(Lab(Labels(output, 1), "labMonsterHp"));
        // atk 2 does not get through def 2: no fight, whatever the health.
        Assert.True(Shows(Labels(output, 2), "labRole: slime on UIWidget[1][3]"));
        Assert.Null(Lab(Labels(output, 2), "labMonsterHp"));
        // hp 61: the book promises 60 damage, the fight happens and is won with 1 hp left.
        Assert.Equal("60", RowLab(Labels(output, 3), "史莱姆", "labDown"));
        List<string> won = Labels(output, 4);
        Assert.False(Shows(won, "labRole: slime on UIWidget[1][3]"));
        Assert.Equal("1", Lab(won, "labHp"));
    }
}
