using System;
using System.Collections.Generic;
using System.IO;
using AStar;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules of the own core classes (pathfinding, saves, singletons, skills) and the first-commit
/// rules reached through them (levels, item counts, equipment bonuses, the monster estimate).
/// </summary>
public class CoreTests
{
    /// <summary>A bare singleton that registers in Awake, as the game's managers do.</summary>
    public class TestSingleton : MonoSingleton<TestSingleton>
    {
        void Awake()
        {
            Register();
        }
    }

    static string Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        EngineHost.Reset();
        return dir;
    }

    static AStarManager NewGrid(int xCount, int yCount)
    {
        AStarManager astar = null;
        EngineHost.Build(() =>
        {
            astar = new GameObject("GlobalManager").AddComponent<AStarManager>();
        });
        astar.CreateMap(xCount, yCount);
        return astar;
    }

    static void AssertWalk(List<Node> path, Node start, Node target)
    {
        Assert.Same(start, path[0]);
        Assert.Same(target, path[path.Count - 1]);
        for (int i = 1; i < path.Count; i++)
        {
            Assert.Equal(1, Math.Abs(path[i].x - path[i - 1].x) + Math.Abs(path[i].y - path[i - 1].y));
            Assert.True(path[i].walkable);
        }
    }

    [Fact]
    public void AStar_FindsFourNeighbourPathsAroundWallsAndPenalties()
    {
        Fresh();
        AStarManager astar = NewGrid(5, 3);
        NodeMap map = astar.map;
        List<Node> path;

        // Open grid: the shortest walk, start and target included.
        Assert.True(astar.Find(map.Get(0, 0), map.Get(4, 2), out path));
        AssertWalk(path, map.Get(0, 0), map.Get(4, 2));
        Assert.Equal(7, path.Count);

        // A wall at x = 2 with a gap at the top: the path goes through the gap.
        map.Get(2, 0).walkable = false;
        map.Get(2, 1).walkable = false;
        Assert.True(astar.Find(map.Get(0, 0), map.Get(4, 0), out path));
        AssertWalk(path, map.Get(0, 0), map.Get(4, 0));
        Assert.Contains(map.Get(2, 2), path);

        // Penalties: of the two equally short ways round (1,1), the cheaper one is taken.
        astar.CreateMap(3, 3);
        map = astar.map;
        map.Get(1, 1).walkable = false;
        map.Get(1, 2).penalty = 100;
        Assert.True(astar.Find(map.Get(0, 1), map.Get(2, 1), out path));
        AssertWalk(path, map.Get(0, 1), map.Get(2, 1));
        Assert.Contains(map.Get(1, 0), path);
        map.Get(1, 0).penalty = 200;
        Assert.True(astar.Find(map.Get(0, 1), map.Get(2, 1), out path));
        Assert.Contains(map.Get(1, 2), path);

        // No way through, or a blocked target: false.
        map.Get(1, 0).walkable = false;
        map.Get(1, 2).walkable = false;
        Assert.False(astar.Find(map.Get(0, 1), map.Get(2, 1), out path));
        Assert.False(astar.Find(map.Get(0, 1), map.Get(1, 1), out path));

        // Handle applies only false results: a node blocked inside the callback stays blocked
        // although the callback returns true, and a later all-true pass unblocks nothing.
        astar.CreateMap(3, 3);
        map = astar.map;
        map.Handle(n =>
        {
            if (n.x == 0 && n.y == 2) map.Get(0, 2).walkable = false;
            return !(n.x == 2 && n.y == 2);
        });
        map.Handle(n => true);
        Assert.False(map.Get(0, 2).walkable);
        Assert.False(map.Get(2, 2).walkable);
        Assert.True(map.Get(1, 1).walkable);
    }

    [Fact]
    public void SaveOrLoad_RoundTripsAndRefusesMissingOrGarbageFiles()
    {
        string dir = Fresh();

        MapDataInfo info = new MapDataInfo();
        info.front = "f1";
        MapData md = new MapData();
        md.key = "f1";
        md.nodeDatas = new NodeData[3, 2];
        for (int x = 0; x < 3; x++)
            for (int y = 0; y < 2; y++)
                md.nodeDatas[x, y] = new NodeData();
        md.nodeDatas[2, 1].typeId = 5;
        md.nodeDatas[2, 1].toMap = "f2";
        md.nodeDatas[2, 1].toX = 0;
        md.nodeDatas[1, 0].spriteDataList.Add(new NodeSpriteData { spName = "wall", spDepth = 100 });
        info.mapDataList.Add(md);

        // Save makes the missing folders.
        string path = Aho.GetPlatformPath2() + "Save/Deep/map.unity3d";
        SaveOrLoad.Save(path, info);
        MapDataInfo loaded = null;
        Assert.True(SaveOrLoad.Load(path, false, ref loaded));
        Assert.Equal("f1", loaded.front);
        NodeData[,] nds = loaded.mapDataList[0].nodeDatas;
        Assert.Equal(3, nds.GetLength(0));
        Assert.Equal(2, nds.GetLength(1));
        Assert.Equal(5, nds[2, 1].typeId);
        Assert.Equal("f2", nds[2, 1].toMap);
        Assert.Equal(0, nds[2, 1].toX);
        Assert.Equal(-1, nds[2, 1].toY);
        Assert.Equal("wall", nds[1, 0].spriteDataList[0].spName);
        Assert.Single(nds[1, 0].spriteDataList);

        UserProfile profile = new UserProfile();
        profile.glod = 77;
        profile.roleList.Add(new RoleProfile { health = 9, weapon = new StringPairInt { key = "TieJian", val = 2 } });
        string userPath = Path.Combine(dir, "Save/User/profile.unity3d");
        SaveOrLoad.Save(userPath, profile);
        UserProfile p = null;
        Assert.True(SaveOrLoad.Load(userPath, false, ref p));
        Assert.Equal(77, p.glod);
        Assert.Equal(9, p.roleList[0].health);
        Assert.Equal(2, p.roleList[0].weapon.val);
        Assert.Null(p.roleList[0].head);

        // A missing file or one that is not the saved form: false.
        VersionFlag flag = null;
        Assert.False(SaveOrLoad.Load(Path.Combine(dir, "Save/none.unity3d"), false, ref flag));
        File.WriteAllText(Path.Combine(dir, "garbage.unity3d"), "\u0001\u0002 not json {");
        Assert.False(SaveOrLoad.Load(Path.Combine(dir, "garbage.unity3d"), false, ref flag));

        // Bundled data is read by name from the Resources folder shipped with the program.
        UserProfile bundled = null;
        Assert.True(SaveOrLoad.Load("profile", true, ref bundled));
        Assert.Equal("zhanshi", bundled.roleKeys[0]);
        Assert.False(SaveOrLoad.Load("no-such-data", true, ref bundled));
    }

    [Fact]
    public void MonoSingleton_IsNullBeforeRegisterAndAfterItsObjectIsDestroyed()
    {
        Fresh();
        Assert.Null(MonoSingleton<TestSingleton>.Instance);

        TestSingleton s = null;
        EngineHost.Build(() =>
        {
            s = new GameObject("Manager").AddComponent<TestSingleton>();
            Assert.Null(TestSingleton.Instance);
        });
        Assert.Same(s, TestSingleton.Instance);

        UnityEngine.Object.Destroy(s.gameObject);
        Assert.Same(s, TestSingleton.Instance);   // Destroy takes effect at the end of the frame
        EngineHost.Frame();
        Assert.Null(TestSingleton.Instance);
    }

    [Fact]
    public void SkillProfile_DamageRuleAndBuffTakenAwayExactlyThroughAClone()
    {
        RoleProfile hero = new RoleProfile { damage = 20, defence = 10 };
        RoleProfile monster = new RoleProfile { damage = 30, defence = 15 };

        // Plain rule plus the per-level bonus; a weak attacker still does 1 per hit.
        SkillProfile hit = new SkillProfile { damagePerLevel = 4, attackTurns = 3 };
        Assert.Equal(5 + 8, hit.GetDamageInPerATKTurns(hero, monster, 2));
        Assert.Equal(3 * 13, hit.GetDamage(hero, monster, 2));
        Assert.Equal(1, new SkillProfile().GetDamage(new RoleProfile { damage = 5 }, monster, 1));

        // As BattleController does: the buff goes on through a clone of the stored skill, a clone
        // of that is kept, and removing it later takes away only what was added.
        SkillProfile stored = new SkillProfile { buff = SkillBuff.Strengthen, atkPerLevel = 5, defPerLevel = 2, affectTurns = 2 };
        SkillProfile sk = stored.Clone();
        sk.AddBuffAffect(hero, 3);
        SkillProfile buffSkill = sk.Clone();
        buffSkill.level = 3;
        Assert.Equal(35, hero.damage);
        Assert.Equal(16, hero.defence);
        stored.RemoveBuffAffect();   // the stored skill took no part
        Assert.Equal(35, hero.damage);

        hero.damage += 3;     // a gem picked up while the buff lasts stays
        buffSkill.RemoveBuffAffect();
        Assert.Equal(23, hero.damage);
        Assert.Equal(10, hero.defence);
        buffSkill.RemoveBuffAffect();
        Assert.Equal(23, hero.damage);
    }

    // A hero "zhanshi" whose level rows need 30, 40, 100 exp, with base attack and defence that
    // grow per level, and one weapon and one cuirass in the equipment database.
    static UserManager NewUser()
    {
        Fresh();
        UserManager user = null;
        RoleManager roles = null;
        EquipmentManager equips = null;
        EngineHost.Build(() =>
        {
            GameObject rolesGo = new GameObject("RoleManager");
            roles = rolesGo.AddComponent<RoleManager>();
            GameObject heroGo = new GameObject("zhanshi");
            heroGo.transform.parent = rolesGo.transform;
            Role hero = heroGo.AddComponent<Role>();
            hero.key = "zhanshi";
            hero.profileList.Add(new RoleProfile { level = 1, health = 100, damage = 20, defence = 10, experience = 30 });
            hero.profileList.Add(new RoleProfile { level = 2, health = 120, damage = 25, defence = 12, experience = 40 });
            hero.profileList.Add(new RoleProfile { level = 3, health = 140, damage = 30, defence = 14, experience = 100 });

            GameObject equipGo = new GameObject("EquipmentManager");
            equips = equipGo.AddComponent<EquipmentManager>();
            Equipment sword = new GameObject("TieJian").AddComponent<Equipment>();
            sword.transform.parent = equipGo.transform;
            sword.profile.equipmentName = "TieJian";
            sword.profile.damage = 10;
            Equipment armour = new GameObject("TieJia").AddComponent<Equipment>();
            armour.transform.parent = equipGo.transform;
            armour.profile.equipmentName = "TieJia";
            armour.profile.defence = 5;

            // Kept inactive: its Awake would load the saves, which these rules don't need.
            GameObject userGo = new GameObject("UserManager");
            userGo.SetActive(false);
            user = userGo.AddComponent<UserManager>();
        });
        roles.Hash();
        equips.Hash();
        user.roleMgr = roles;
        user.equipMgr = equips;
        user.profile.roleKeys.Add("zhanshi");
        user.profile.roleList.Add(new RoleProfile { level = 1, health = 100, damage = 20, defence = 10 });
        return user;
    }

    [Fact]
    public void UserManager_UpdateExp_LevelsUpAgainstEachLevelsThreshold()
    {
        UserManager user = NewUser();

        Assert.Equal(29, user.UpdateExp(29));
        Assert.Equal(1, user.GetLv());

        // 29 + 1 reaches 30: level 2 with 0 left.
        Assert.Equal(0, user.UpdateExp(1));
        Assert.Equal(2, user.GetLv());

        // 40 + 35 crosses level 2's 40 and then nothing more: level 3 with 35.
        Assert.Equal(35, user.UpdateExp(75));
        Assert.Equal(3, user.GetLv());
    }

    [Fact]
    public void UserManager_UpdateItemNumber_ClampsToZeroAndMax()
    {
        UserManager user = NewUser();

        Assert.Equal(5, user.UpdateItemNumber(1, 5, 10));
        Assert.Equal(10, user.UpdateItemNumber(1, 8, 10));
        Assert.Equal(0, user.UpdateItemNumber(1, -20, 10));
        Assert.Equal(999, user.UpdateItemNumber(2, 5000));

        // Spending an item never held still leaves an entry of 0.
        Assert.Equal(0, user.UpdateItemNumber(3, -1));
        Assert.True(user.HasItem(3));
        Assert.Equal(0, user.GetItemNumber(3));
    }

    [Fact]
    public void UserManager_UpdateRoleDamageAndDefence_AddsEquipmentByLevelAndGems()
    {
        UserManager user = NewUser();
        RoleProfile rp = user.GetRoleProfile();
        rp.level = 2;
        rp.weapon = new StringPairInt { key = "TieJian", val = 1 };   // floor(1 * 10 * 1.2) = 12
        rp.cuirass = new StringPairInt { key = "TieJia", val = 2 };   // floor(2 * 5 * 1.2) = 12
        rp.red = 2;
        rp.blue = 1;

        user.UpdateRoleDamageAndDefence();
        Assert.Equal(25 + 12 + 6, rp.damage);
        Assert.Equal(12 + 12 + 3, rp.defence);

        // An unenhanced item (val 0) counts as level 1, which adds nothing; an empty slot neither.
        rp.weapon = new StringPairInt { key = "TieJian", val = 0 };
        rp.cuirass = new StringPairInt();
        user.UpdateRoleDamageAndDefence();
        Assert.Equal(25 + 6, rp.damage);
        Assert.Equal(12 + 3, rp.defence);
    }

    [Fact]
    public void UIMonsterInfo_ShowsTheExpectedLossOnlyWhenTheHeroWins()
    {
        Fresh();
        UIMonsterInfo info = null;
        Role monster = null;
        GameObject prefab = EngineHost.NewPrefab("slime");
        EngineHost.Build(() =>
        {
            GameObject panel = new GameObject("UIMonsterInfo");
            info = panel.AddComponent<UIMonsterInfo>();
            info.location = new GameObject("location");
            info.location.transform.parent = panel.transform;
            UILabel[] labels = new UILabel[7];
            for (int i = 0; i < labels.Length; i++)
            {
                GameObject l = new GameObject("lab" + i);
                l.transform.parent = panel.transform;
                labels[i] = l.AddComponent<UILabel>();
            }
            info.labName = labels[0]; info.labAtk = labels[1]; info.labGlod = labels[2]; info.labDown = labels[3];
            info.labHp = labels[4]; info.labDef = labels[5]; info.labExp = labels[6];

            monster = new GameObject("slime").AddComponent<Role>();
            monster.key = "slime";
            monster.profileList.Add(new RoleProfile { damage = 20, defence = 4, health = 36, buy = 7, experience = 3 });
        });

        // Monster hits 20 - 5 = 15 a turn; the hero needs 36 / (10 - 4) = 6 turns: 90 lost.
        ClassicModeData d = new ClassicModeData { atk = 10, def = 5, hp = 100 };
        info.UpdatePanel(monster, d, prefab);
        Assert.Equal("90", info.labDown.text);
        Assert.Equal("7", info.labGlod.text);

        // The hero would not survive, or cannot pierce the defence: "???".
        d.hp = 90;
        info.UpdatePanel(monster, d, prefab);
        Assert.Equal("???", info.labDown.text);
        d.hp = 1000;
        d.atk = 4;
        info.UpdatePanel(monster, d, prefab);
        Assert.Equal("???", info.labDown.text);
    }
}
