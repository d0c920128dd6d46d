using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's content as the editor and the asset bundles hold it, the least that lets every job
/// run: items, monsters, events, doors and the NPC (profiles), the three heroes and the monsters
/// (roles with stats and skills), equipment, missions, the map parts, dialogs, the battle prefabs
/// (Spine data with "attack" and skill animations carrying a "combo" event) and the bundles
/// LoadToPlayxuzhang, zhanshiInMap, cikeInMap and mofashiInMap. Art is blank: atlases answer any
/// sprite, textures and clips are named placeholders. The helpers are public so other scenes and
/// bundles (the classic mode) can reuse the same content, and the map both map scenes hold.
/// Ids follow the shared table: items 1-3 keys, 5/6/7 potions, 8/9 gems, 25 shoe, 32 book,
/// 1100 cross, 1002 EXPx2, 2004 GLODx2; doors 1-3 (= key id); monsters 1 slime, 2 bat, 3 mingbing3,
/// 4 huolong; NPC 1; event 1 (battle trigger).
/// </summary>
public static class Content
{
    public static readonly string[] HeroKeys = { "zhanshi", "cike", "mofashi" };

    /// <summary>MapPart.fileName of the 8 map parts (GlobalManager.mapInfoList order).</summary>
    public static readonly string[] MapFiles =
    {
        "xuzhang", "dilao", "huoshan", "xuedi", "shenlin", "chengbao", "tiankong", "jingdianban"
    };

    // ------------------------------------------------------------------- what the blank art shows

    /// <summary>
    /// What a map sprite would show, as text (the art is blank): a label under the sprite naming
    /// it and, while it is on the map, the tile it stands on ("Blue Key on UIWidget[3][0]"); the
    /// hero's also says where he faces and whether he walks.
    /// </summary>
    public class MapCaption : MonoBehaviour
    {
        public string caption = string.Empty;
        public UILabel label;

        void Update()
        {
            string text = caption;
            MapManager mapMgr = GlobalManager.mapMgr;
            if (mapMgr != null && mapMgr.widgets != null && mapMgr.mapRoot != null && IsUnder(transform, mapMgr.mapRoot.transform))
            {
                text += " on " + NearestTile(mapMgr);
            }
            RoleAnimInMap anim = GetComponent<RoleAnimInMap>();
            if (anim != null)
            {
                text += ", facing " + anim.lastDirec + ", " + anim.lastState;
            }
            label.text = text;
        }

        static bool IsUnder(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
            {
                if (t == root) return true;
            }
            return false;
        }

        string NearestTile(MapManager mapMgr)
        {
            Vector3 p = transform.position;
            string best = string.Empty;
            float bestD = float.MaxValue;
            foreach (UIWidget w in mapMgr.widgets)
            {
                Vector3 q = w.transform.position;
                float d = (q.x - p.x) * (q.x - p.x) + (q.y - p.y) * (q.y - p.y);
                if (d < bestD)
                {
                    bestD = d;
                    best = w.name;
                }
            }
            return best;
        }
    }

    /// <summary>
    /// What a sprite would show, as text: its sprite name, or how full it is (a bar).
    /// </summary>
    public class SpriteCaption : MonoBehaviour
    {
        public UISprite sprite;
        public UILabel label;
        public bool showFill;

        void Update()
        {
            label.text = showFill ? Mathf.RoundToInt(sprite.fillAmount * 100f) + "%" : sprite.spriteName;
        }
    }

    /// <summary>Puts a SpriteCaption with its label (named labName) beside a sprite.</summary>
    public static void Caption(UISprite sprite, string labName, bool showFill)
    {
        SpriteCaption c = sprite.gameObject.AddComponent<SpriteCaption>();
        c.sprite = sprite;
        c.showFill = showFill;
        c.label = Ui.Label(labName, sprite.gameObject);
    }

    /// <summary>Puts a MapCaption with its label (named labName) on a prefab.</summary>
    public static void Caption(GameObject prefab, string labName, string caption)
    {
        MapCaption c = prefab.AddComponent<MapCaption>();
        c.caption = caption;
        c.label = Ui.Label(labName, prefab);
        c.label.text = caption;
    }

    // ------------------------------------------------------------------------------------ Root

    /// <summary>
    /// Fills the Root object (GlobalManager, UserManager already on it) before its Awake: the
    /// profile managers, the map parts, the hero roles, equipment, missions and a few sounds.
    /// </summary>
    public static void FillRoot(GameObject root)
    {
        GlobalManager gMgr = root.GetComponent<GlobalManager>();
        UserManager uMgr = root.GetComponent<UserManager>();

        gMgr.itemMgr = AddItems(root);
        gMgr.monsterMgr = AddMonsterProfiles(root);
        gMgr.eventMgr = AddEvents(root);
        gMgr.rolePrefabsInRoom = AddHeroPrefabsInRoom(root);
        gMgr.mapInfoList = MapParts();
        gMgr.fxClips.Add(Clip("click_fx"));
        gMgr.fxClips.Add(Clip("kaimen_fx"));

        uMgr.roleMgr = AddHeroRoles(root);
        uMgr.equipMgr = AddEquipment(root);
        uMgr.missionMgr = AddMissions(root);
    }

    /// <summary>The 8 map parts: 0 the story prologue (boss "mingbing3"), 7 the classic tower.</summary>
    public static List<MapPart> MapParts()
    {
        List<MapPart> parts = new List<MapPart>();
        for (int i = 0; i < MapFiles.Length; i++)
        {
            MapPart part = new MapPart();
            part.fileName = MapFiles[i];
            part.startX = 5;
            part.startY = 0;
            part.activeCould = true;
            parts.Add(part);
        }
        parts[0].bossName = "mingbing3";
        parts[7].bossName = "huolong";
        return parts;
    }

    // ------------------------------------------------------------------------------- map scenes

    /// <summary>
    /// The map of StoryMode and ClassicMode: mapRoot (a UIPanel, under parent) with the panels the
    /// floor is drawn on, and the MapManager object (MoveController beside it) under the UI root,
    /// holding the doors and the NPC and, with heroes, the heroes' equipment, roles and battle
    /// prefabs. tipRoot is the panel the tap marker draws in.
    /// </summary>
    public static MapManager AddMap(GameObject uiRoot, GameObject parent, bool heroes, out GameObject tipRoot)
    {
        GameObject mapRoot = Ui.Go("mapRoot", parent);
        mapRoot.AddComponent<UIPanel>();
        GameObject pnlDengzhu = Ui.Go("pnlDengzhu", mapRoot);
        GameObject pnlMonster = Ui.Go("pnlMonster", mapRoot);
        GameObject roleRoot = Ui.Go("roleRoot", mapRoot);
        GameObject pnlMapAboveRole = Ui.Go("pnlMapAboveRole", mapRoot);
        tipRoot = Ui.Go("tipRoot", mapRoot);

        GameObject mapGo = Ui.Go("MapManager", uiRoot);
        MapManager mapMgr = mapGo.AddComponent<MapManager>();
        mapGo.AddComponent<MoveController>();
        mapMgr.mapRoot = mapRoot;
        mapMgr.roleRoot = roleRoot;
        mapMgr.pnlMapAboveRole = pnlMapAboveRole;
        mapMgr.pnlDengzhu = pnlDengzhu;
        mapMgr.pnlMonster = pnlMonster;
        if (heroes)
        {
            mapMgr.equipmentMgr = AddEquipment(mapGo);
            mapMgr.roleMgr = AddHeroRoles(mapGo);
            mapMgr.roleInRoom = AddHeroPrefabsInRoom(mapGo);
        }
        mapMgr.doorMgr = AddDoors(mapGo);
        mapMgr.npcMgr = AddNpcs(mapGo);
        return mapMgr;
    }

    /// <summary>
    /// The tap marker under the UI root: UISelectTiper drawing its movable and unmovable marks in
    /// tipRoot, each mark captioned when captions is set.
    /// </summary>
    public static UISelectTiper AddSelectTiper(GameObject uiRoot, GameObject tipRoot, bool captions)
    {
        UISelectTiper selectTiper = Ui.Add<UISelectTiper>("UISelectTiper", uiRoot);
        selectTiper.tipRoot = tipRoot;
        selectTiper.moveableTip = MarkerPrefab("moveableTip", captions ? "movable" : null);
        selectTiper.unmoveableTip = MarkerPrefab("unmoveableTip", captions ? "unmovable" : null);
        return selectTiper;
    }

    /// <summary>A tap mark: a prefab showing its sprite, with a MapCaption when caption is given.</summary>
    static GameObject MarkerPrefab(string name, string caption)
    {
        GameObject p = EngineHost.NewPrefab(name);
        p.layer = Ui.Layer;
        p.AddComponent<UISprite>().spriteName = name;
        if (caption != null) Caption(p, "labMarker", caption);
        return p;
    }

    // ------------------------------------------------------------------------------- bundles

    public static void RegisterBundles()
    {
        EngineHost.RegisterBundle("LoadToPlayxuzhang.unity3d", () => new GameObject[] { NewLoadToPlay("LoadToPlayxuzhang", "xuzhang") });
        for (int i = 0; i < HeroKeys.Length; i++)
        {
            string key = HeroKeys[i];
            EngineHost.RegisterBundle(key + "InMap.unity3d", () => new GameObject[] { HeroInMapPrefab(key) });
        }
    }

    /// <summary>
    /// A map part's LoadToPlay prefab: map atlas and music, battle textures, the monsters' prefabs
    /// (map and room) and roles, the DengZhu profiles, the dialogs and the battle sounds.
    /// </summary>
    public static GameObject NewLoadToPlay(string prefabName, string mapName)
    {
        GameObject p = EngineHost.NewPrefab(prefabName);
        LoadToPlay ltp = p.AddComponent<LoadToPlay>();
        ltp.mapAtlas = Atlas("mapAtlas", p);
        ltp.mapBGM = Clip(mapName + "BGM");
        ltp.battleBg = new Texture(mapName + "_battleBg");
        ltp.battleAcceptBg = new Texture(mapName + "_battleAcceptBg");
        ltp.bossInMap = AddMonsterPrefabs(p, "bossInMap", true);
        ltp.monsterInRoom = AddMonsterPrefabs(p, "monsterInRoom", false);
        ltp.monsters = AddMonsterRoles(p);
        ltp.dengzhuMgr = AddDengZhu(p);
        ltp.dialogRoot = AddDialogs(p);
        string[] fx = { "beiji_fx", "gongji_fx", "jineng_fx", "shengli_fx", "shibai_fx", "kaimen_fx" };
        for (int i = 0; i < fx.Length; i++)
        {
            ltp.battleFxSounds.Add(Clip(fx[i]));
        }
        return p;
    }

    // ------------------------------------------------------------------------------- items

    class ItemDef
    {
        public int id;
        public string key;
        public string title;
        public ItemType type;
        public ConsumableType consumable;
        public DoorType door;
        public int buy;
        public int maxHave;
        public bool useable;
        public bool show;
    }

    static ItemDef Item(int id, string key, string title, ItemType type, ConsumableType consumable, int maxHave, bool useable, bool show)
    {
        ItemDef d = new ItemDef();
        d.id = id;
        d.key = key;
        d.title = title;
        d.type = type;
        d.consumable = consumable;
        d.maxHave = maxHave;
        d.useable = useable;
        d.show = show;
        d.buy = 10;
        return d;
    }

    static List<ItemDef> ItemDefs()
    {
        List<ItemDef> l = new List<ItemDef>();
        l.Add(Item(Def.LanYaoShi, "LanYaoShi", "Blue Key", ItemType.Consumables, ConsumableType.DoorKey, 99, false, true));
        l[l.Count - 1].door = DoorType.Blue;
        l.Add(Item(Def.HuangYaoShi, "HuangYaoShi", "Yellow Key", ItemType.Consumables, ConsumableType.DoorKey, 99, false, true));
        l[l.Count - 1].door = DoorType.Yellow;
        l.Add(Item(Def.HongYaoShi, "HongYaoShi", "Red Key", ItemType.Consumables, ConsumableType.DoorKey, 99, false, true));
        l[l.Count - 1].door = DoorType.Red;
        // The potions' keys are the ones UserManager.CanUseItem/UseItem know (25%, 50%, full).
        l.Add(Item(Def.XiaoShengMingYaoShi, "XiaoHongYaoShui", "Small Potion", ItemType.Consumables, ConsumableType.YaoShui, 2, true, true));
        l.Add(Item(Def.DaShengMingYaoShui, "ZhongHongYaoShui", "Potion", ItemType.Consumables, ConsumableType.YaoShui, 5, true, true));
        l.Add(Item(Def.ChaoJiShengMingYaoShui, "DaHongYaoShui", "Great Potion", ItemType.Consumables, ConsumableType.YaoShui, 5, true, true));
        l.Add(Item(Def.HongBaoShi, "HongBaoShi", "Red Gem", ItemType.Other, ConsumableType.Undefined, 999, false, false));
        l.Add(Item(Def.LanBaoShi, "LanBaoShi", "Blue Gem", ItemType.Other, ConsumableType.Undefined, 999, false, false));
        l.Add(Item(25, "FeiXie", "Flying Shoes", ItemType.Other, ConsumableType.Undefined, 1, false, false));
        l.Add(Item(32, "ShengGuangShu", "Holy Book", ItemType.Other, ConsumableType.Undefined, 1, false, false));
        // The cross is used by the game itself after a lost fight, never from the bag.
        l.Add(Item(Def.ChongShengShiZiJia, "ChongShengShiZiJia", "Cross", ItemType.Consumables, ConsumableType.Undefined, 99, false, true));
        l.Add(Item(Def.EXPx2, "DoubleExpYaoShui", "EXP x2", ItemType.Other, ConsumableType.Undefined, 1, false, false));
        l.Add(Item(Def.GLODx2, "DoubleGlod", "Gold x2", ItemType.Other, ConsumableType.Undefined, 1, false, false));
        return l;
    }

    /// <summary>GlobalManager.itemMgr: every item, in bag order.</summary>
    public static ProfileManager AddItems(GameObject parent)
    {
        ProfileManager mgr = Ui.Add<ProfileManager>("itemMgr", parent);
        UIAtlas atlas = Atlas("itemAtlas", mgr.gameObject);
        foreach (ItemDef d in ItemDefs())
        {
            ItemProfile p = Ui.Add<ItemProfile>("item" + d.id, mgr.gameObject);
            p.hashId = d.id;
            p.itemType = d.type;
            p.consumableType = d.consumable;
            p.doorType = d.door;
            p.buy = d.buy;
            p.atlas = atlas;
            p.icon = d.key;
            p.rateGet = 1;
            p.maxHave = d.maxHave;
            p.useableInBag = d.useable;
            p.showInBag = d.show;
            p.prefab = SpritePrefab("item_" + d.key, d.key);
            Caption(p.prefab, "labItem", d.title);
            ItemDesc desc = p.gameObject.AddComponent<ItemDesc>();
            desc.key = d.key;
            desc.title = d.title;
            desc.description = d.title;
        }
        return mgr;
    }

    /// <summary>Map doors 1 blue, 2 yellow, 3 red: one key of the door's colour opens it.</summary>
    public static ProfileManager AddDoors(GameObject parent)
    {
        ProfileManager mgr = Ui.Add<ProfileManager>("doorMgr", parent);
        string[] names = { "Blue", "Yellow", "Red" };
        for (int i = 0; i < names.Length; i++)
        {
            DoorProfile p = MapProfile<DoorProfile>(mgr, "door", i + 1, "door" + names[i]);
            p.type = (DoorType)i;
            p.needKey = 1;
            // The opening plays when the door is opened (DoorAccepter enables it).
            UISpriteAnimation anim = p.prefab.AddComponent<UISpriteAnimation>();
            anim.namePrefix = "door" + names[i] + "_";
            anim.frameCount = 4;
            anim.framesPerSecond = 12;
            anim.enabled = false;
            Caption(p.prefab, "labDoor", names[i] + " Door");
        }
        return mgr;
    }

    public static ProfileManager AddMonsterProfiles(GameObject parent)
    {
        ProfileManager mgr = Ui.Add<ProfileManager>("monsterMgr", parent);
        MonsterProfile slime = Monster(mgr.gameObject, 1, "slime", false);
        slime.normalDialogId = 1;
        MonsterProfile bat = Monster(mgr.gameObject, 2, "bat", false);
        bat.battleDialogs.badEnd = 2;
        MonsterProfile boss = Monster(mgr.gameObject, 3, "mingbing3", true);
        boss.battleDialogs.begin = 5;
        boss.battleDialogs.happyEnd = 6;
        Monster(mgr.gameObject, 4, "huolong", true);
        return mgr;
    }

    static MonsterProfile Monster(GameObject parent, int id, string key, bool boss)
    {
        MonsterProfile p = Ui.Add<MonsterProfile>("monster" + id, parent);
        p.hashId = id;
        p.monsterKey = key;
        p.isBoss = boss;
        return p;
    }

    /// <summary>Event 1: a battle trigger; its tile's toX/toY name the monster it guards.</summary>
    public static ProfileManager AddEvents(GameObject parent)
    {
        ProfileManager mgr = Ui.Add<ProfileManager>("eventMgr", parent);
        EventProfile p = MapProfile<EventProfile>(mgr, "event", 1, "event_trigger");
        p.eventType = EventProfile.EType.BattleTrigger;
        Caption(p.prefab, "labEvent", "Battle Trigger");
        return mgr;
    }

    /// <summary>NPC 1: an old man with a story dialog (3) and, once it is done, a normal one (4).</summary>
    public static ProfileManager AddNpcs(GameObject parent)
    {
        ProfileManager mgr = Ui.Add<ProfileManager>("npcMgr", parent);
        NPCProfile p = MapProfile<NPCProfile>(mgr, "npc", 1, "npc_oldman");
        p.tiggerType = NPCTriggerType.Dialog;
        p.storyDialogId = 3;
        p.normalDialogId = 4;
        Caption(p.prefab, "labNpc", "Old Man");
        return mgr;
    }

    /// <summary>The DengZhu (blocking statue) profiles of a map part: one, unused by the story map.</summary>
    public static ProfileManager AddDengZhu(GameObject parent)
    {
        ProfileManager mgr = Ui.Add<ProfileManager>("dengzhuMgr", parent);
        MapProfile<DengZhuProfile>(mgr, "dengzhu", 1, "dengzhu");
        return mgr;
    }

    /// <summary>A map object's profile (object name + id) whose prefab shows the sprite of that name.</summary>
    static T MapProfile<T>(ProfileManager mgr, string name, int id, string sprite) where T : Profile
    {
        T p = Ui.Add<T>(name + id, mgr.gameObject);
        p.hashId = id;
        p.prefab = SpritePrefab(sprite, sprite);
        return p;
    }

    // ------------------------------------------------------------------------------- dialogs

    /// <summary>
    /// The dialogs of the story map: 1 slime (normal), 2 bat's bad end (story), 3/4 the NPC's story
    /// and normal dialogs, 5/6 mingbing3's begin and happy end (story). A story dialog has a
    /// missionKey, the userPrefs flag that marks it as played.
    /// </summary>
    public static GameObject AddDialogs(GameObject parent)
    {
        GameObject root = Ui.Go("dialogRoot", parent);
        Dialog(root, 1, "", "Slime", "Blub! Nobody passes the slime!");
        Dialog(root, 2, "batBadEnd", "Bat", "Too slow, hero. Come back stronger.");
        Dialog(root, 3, "npcStory", "Old Man", "The master of this place waits upstairs.", "Old Man", "Doors open with a key of their colour.");
        Dialog(root, 4, "", "Old Man", "Good luck, hero.");
        Dialog(root, 5, "mingbing3Begin", "Boss", "So you made it this far. This is where it ends!");
        Dialog(root, 6, "mingbing3HappyEnd", "Boss", "Impossible... how could I lose?");
        return root;
    }

    static DialogItem Dialog(GameObject parent, int id, string missionKey, params string[] speakerAndWords)
    {
        DialogItem di = Ui.Add<DialogItem>("dialog" + id, parent);
        di.id = id;
        di.missionKey = missionKey;
        for (int i = 0; i + 1 < speakerAndWords.Length; i += 2)
        {
            DialogPart part = new DialogPart();
            part.speaker = speakerAndWords[i];
            part.words = speakerAndWords[i + 1];
            di.dialog.Add(part);
        }
        di.left.rName = "hero";
        di.left.image = new Texture("dialog_hero");
        di.right.rName = speakerAndWords[0];
        di.right.image = new Texture("dialog_" + speakerAndWords[0]);
        return di;
    }

    // ------------------------------------------------------------------------------- roles

    static RoleProfile Row(int hp, int atk, int def, int level, int exp, int buy)
    {
        RoleProfile r = new RoleProfile();
        r.health = hp;
        r.damage = atk;
        r.defence = def;
        r.level = level;
        r.experience = exp;
        r.buy = buy;
        return r;
    }

    static SkillEntry Skill(int attackTurns, int damagePerLevel)
    {
        SkillEntry e = new SkillEntry();
        e.profile.buff = SkillBuff.None;
        e.profile.attackTurns = attackTurns;
        e.profile.damagePerLevel = damagePerLevel;
        return e;
    }

    static SkillEntry Buff(int turns, int atkPerLevel, int defPerLevel)
    {
        SkillEntry e = new SkillEntry();
        e.profile.buff = SkillBuff.Strengthen;
        e.profile.affectTurns = turns;
        e.profile.atkPerLevel = atkPerLevel;
        e.profile.defPerLevel = defPerLevel;
        return e;
    }

    static Role NewRole(GameObject parent, string key, string nameKey)
    {
        Role r = Ui.Add<Role>(key, parent);
        r.key = key;
        r.nameKey = nameKey;
        return r;
    }

    /// <summary>
    /// The heroes' database: 5 level rows each (experience = exp needed for the next level) and
    /// their skills: zhanshi a strike and a strengthening buff, cike a double hit, mofashi a fireball.
    /// </summary>
    public static RoleManager AddHeroRoles(GameObject parent)
    {
        RoleManager mgr = Ui.Add<RoleManager>("roleMgr", parent);
        Role zhanshi = NewRole(mgr.gameObject, "zhanshi", "战士");
        Role cike = NewRole(mgr.gameObject, "cike", "刺客");
        Role mofashi = NewRole(mgr.gameObject, "mofashi", "魔法师");
        for (int lv = 1; lv <= 5; lv++)
        {
            int n = lv - 1;
            zhanshi.profileList.Add(Row(200 + 60 * n, 20 + 5 * n, 10 + 3 * n, lv, 50 * lv, 0));
            cike.profileList.Add(Row(160 + 50 * n, 24 + 5 * n, 8 + 2 * n, lv, 50 * lv, 0));
            mofashi.profileList.Add(Row(140 + 40 * n, 26 + 6 * n, 6 + 2 * n, lv, 50 * lv, 0));
        }
        zhanshi.allSkills.Add(Skill(1, 10));
        zhanshi.allSkills.Add(Buff(2, 10, 5));
        cike.allSkills.Add(Skill(2, 3));
        mofashi.allSkills.Add(Skill(1, 15));
        return mgr;
    }

    /// <summary>
    /// The monsters' database (one row: stats, exp and gold rewards): slime, bat, the story boss
    /// mingbing3 and the classic boss huolong; the bosses use their skill every 3rd turn.
    /// </summary>
    public static RoleManager AddMonsterRoles(GameObject parent)
    {
        RoleManager mgr = Ui.Add<RoleManager>("monsters", parent);
        MonsterRole(mgr.gameObject, "slime", "史莱姆", 50, 15, 2, 1, 20, 10);
        MonsterRole(mgr.gameObject, "bat", "蝙蝠", 80, 60, 5, 3, 40, 20);
        BossSkill(MonsterRole(mgr.gameObject, "mingbing3", "骷髅王", 90, 25, 5, 5, 100, 100), "zhongji", 5);
        BossSkill(MonsterRole(mgr.gameObject, "huolong", "火龙", 400, 80, 30, 10, 500, 500), "huoyan", 20);
        return mgr;
    }

    /// <summary>A monster's role: one row of stats, the exp and gold (buy) it gives.</summary>
    public static Role MonsterRole(GameObject parent, string key, string nameKey, int hp, int atk, int def, int level, int exp, int buy)
    {
        Role r = NewRole(parent, key, nameKey);
        r.profileList.Add(Row(hp, atk, def, level, exp, buy));
        return r;
    }

    /// <summary>A boss's skill (one turn, damage per level), used by itself every 3rd turn.</summary>
    static void BossSkill(Role boss, string key, int damagePerLevel)
    {
        boss.allSkills.Add(Skill(1, damagePerLevel));
        StringPairInt auto = new StringPairInt();
        auto.key = key;
        auto.val = 3;
        boss.autoSkills.Add(auto);
    }

    // ------------------------------------------------------------------------------- equipment

    public static EquipmentManager AddEquipment(GameObject parent)
    {
        EquipmentManager mgr = Ui.Add<EquipmentManager>("equipmentMgr", parent);
        UIAtlas atlas = Atlas("equipAtlas", mgr.gameObject);
        Equip(mgr.gameObject, atlas, EquipmentType.Head, "TieKui", "铁盔", 50, 0, 0);
        Equip(mgr.gameObject, atlas, EquipmentType.Weapon, "TieJian", "铁剑", 0, 5, 0);
        Equip(mgr.gameObject, atlas, EquipmentType.Cuirass, "TieJia", "铁甲", 0, 0, 5);
        return mgr;
    }

    static void Equip(GameObject parent, UIAtlas atlas, EquipmentType type, string key, string nameCn, int hp, int atk, int def)
    {
        Equipment e = Ui.Add<Equipment>(key, parent);
        e.atlas = atlas;
        e.icon = key;
        e.profile.equipmentType = type;
        e.profile.rateType = RateType.Normal;
        e.profile.equipmentName = key;
        e.profile.equipmentNameCn = nameCn;
        e.profile.description = nameCn;
        e.profile.buy = 100;
        e.profile.health = hp;
        e.profile.damage = atk;
        e.profile.defence = def;
    }

    // ------------------------------------------------------------------------------- missions

    /// <summary>
    /// Two main missions (own a role -> fight once) and two achievements (kill a monster -> use a
    /// skill); the first of each list starts unlocked, the next unlocks when it is awarded.
    /// </summary>
    public static MissionManager AddMissions(GameObject parent)
    {
        MissionManager mgr = Ui.Add<MissionManager>("missionMgr", parent);
        NormalMission m1 = Mission(mgr.gameObject, 1, NormalMission.Type.RoleOwnNumber, "", 1, AwardType.Glod, 100, "Own a hero");
        NormalMission m2 = Mission(mgr.gameObject, 2, NormalMission.Type.BattleTimes, Def.BattleTimes, 1, AwardType.Diamond, 5, "Fight a battle");
        m1.next = m2;
        m1.state = global::Mission.UnLocked;
        mgr.mainMissions.Add(m1);
        mgr.mainMissions.Add(m2);

        NormalMission a1 = Mission(mgr.gameObject, 101, NormalMission.Type.DataKey, Def.KillMonster, 1, AwardType.Glod, 50, "Defeat a monster");
        NormalMission a2 = Mission(mgr.gameObject, 102, NormalMission.Type.DataKey, Def.UseSkillTimes, 1, AwardType.Diamond, 2, "Use a skill");
        a1.dataId = "ACHIEVEMENT_ID_22";
        a2.dataId = "ACHIEVEMENT_ID_23";
        a1.next = a2;
        a1.state = global::Mission.UnLocked;
        mgr.achievementMissions.Add(a1);
        mgr.achievementMissions.Add(a2);
        return mgr;
    }

    static NormalMission Mission(GameObject parent, int id, NormalMission.Type type, string dataKey, int need, AwardType award, int amount, string title)
    {
        NormalMission m = Ui.Add<NormalMission>("mission" + id, parent);
        m.info.id = id;
        m.type = type;
        m.dataKey = dataKey;
        m.need = need;
        AwardPart part = new AwardPart();
        part.id = id;
        part.type = award;
        part.amount = amount;
        part.spriteName = award.ToString();
        m.awards.Add(part);
        MissionDesc desc = m.gameObject.AddComponent<MissionDesc>();
        desc.id = id;
        desc.title = title;
        desc.desc = title + " (" + need + ")";
        desc.award = award + " +" + amount;
        return m;
    }

    // ------------------------------------------------------------------------------- prefabs

    /// <summary>The heroes' battle prefabs by role key (GlobalManager.rolePrefabsInRoom).</summary>
    public static RolePrefabs AddHeroPrefabsInRoom(GameObject parent)
    {
        RolePrefabs rp = Ui.Add<RolePrefabs>("roleInRoom", parent);
        AddPrefab(rp, "zhanshi", BattlePrefab("zhanshi", true, new[] { "skill_chongji", "skill_tiebi" }, new[] { true, false }));
        AddPrefab(rp, "cike", BattlePrefab("cike", true, new[] { "skill_lianji" }, new[] { true }, new[] { 2 }));
        AddPrefab(rp, "mofashi", BattlePrefab("mofashi", false, new[] { "skill_huoqiu" }, new[] { false }));
        return rp;
    }

    /// <summary>
    /// The monsters' prefabs by monster key: all four for the room (also drawn on the map, scaled),
    /// or only the bosses for the story map's boss set.
    /// </summary>
    public static RolePrefabs AddMonsterPrefabs(GameObject parent, string name, bool bossesOnly)
    {
        RolePrefabs rp = Ui.Add<RolePrefabs>(name, parent);
        if (!bossesOnly)
        {
            AddPrefab(rp, "slime", BattlePrefab("slime", true, new string[0], new bool[0]));
            AddPrefab(rp, "bat", BattlePrefab("bat", true, new string[0], new bool[0]));
        }
        AddPrefab(rp, "mingbing3", BattlePrefab("mingbing3", true, new[] { "skill_zhongji" }, new[] { false }));
        AddPrefab(rp, "huolong", BattlePrefab("huolong", false, new[] { "skill_huoyan" }, new[] { false }));
        return rp;
    }

    static void AddPrefab(RolePrefabs rp, string key, GameObject prefab)
    {
        StringPairGo p = new StringPairGo();
        p.key = key;
        p.val = prefab;
        rp.prefabs.Add(p);
    }

    /// <summary>
    /// A role's battle prefab: RoleAnimInRoom over a Spine skeleton (with a renderer) holding
    /// "idle", "attack" (a "combo" event) and one animation per skill (a "fxSound" event and one
    /// "combo" event per attack turn, skillTurns, 1 where not given), plus the pivots
    /// BattleController looks for: pos_hudtext, pos_movetarget and the hidden buff_token.
    /// </summary>
    public static GameObject BattlePrefab(string key, bool moveForward, string[] skillAnims, bool[] skillMoveForward, int[] skillTurns = null)
    {
        GameObject p = EngineHost.NewPrefab(key);
        p.layer = Ui.Layer;
        RoleAnimInRoom anim = p.AddComponent<RoleAnimInRoom>();
        anim.moveForward = moveForward;

        GameObject skeletonGo = Ui.Go("skeleton", p);
        SkeletonAnimation sa = skeletonGo.AddComponent<SkeletonAnimation>();
        skeletonGo.AddComponent<Renderer>();
        Spine.EventData combo = new Spine.EventData("combo");
        Spine.EventData fxSound = new Spine.EventData("fxSound");
        sa.animations.Add(new Spine.Animation("idle", 1f));
        sa.animations.Add(new Spine.Animation("attack", 0.5f,
            new Spine.Event(fxSound, 0.1f, "gongji_fx"),
            new Spine.Event(combo, 0.3f, null)));
        for (int i = 0; i < skillAnims.Length; i++)
        {
            Spine.Animation skill = new Spine.Animation(skillAnims[i], 0.8f, new Spine.Event(fxSound, 0.2f, "jineng_fx"));
            for (int t = 0; t < (skillTurns == null ? 1 : skillTurns[i]); t++)
            {
                skill.Events.Add(new Spine.Event(combo, 0.5f + 0.15f * t, null));
            }
            sa.animations.Add(skill);
            SkillAnim s = new SkillAnim();
            s.animName = skillAnims[i];
            s.moveForward = skillMoveForward[i];
            anim.all.Add(s);
        }
        anim.skeletonAnim = sa;

        Ui.Go("pos_hudtext", p).transform.localPosition = new Vector3(0f, 150f, 0f);
        Ui.Go("pos_movetarget", p).transform.localPosition = new Vector3(-120f, 0f, 0f);
        GameObject buffToken = Ui.Sprite("buff_token", p).gameObject;
        Ui.Label("labBuff", buffToken).text = "buff";
        buffToken.SetActive(false);
        Caption(p, "labRole", key);
        return p;
    }

    /// <summary>The hero on the map (bundle "&lt;key&gt;InMap"): RoleAnimInMap over a sprite, no collider.</summary>
    public static GameObject HeroInMapPrefab(string key)
    {
        GameObject p = EngineHost.NewPrefab(key + "InMap");
        p.layer = Ui.Layer;
        p.AddComponent<RoleAnimInMap>();
        UISprite sp = Ui.Sprite("sprite", p);
        sp.spriteName = key + "_map";
        sp.width = 93;
        sp.height = 93;
        Caption(p, "labHero", key);
        return p;
    }

    /// <summary>
    /// The power button spawned each player turn: it grows in, then turns from green to yellow to
    /// red (power +25/+15/+5 for a click) and runs out after 4.5 s; a click sends a trail to the
    /// power bar.
    /// </summary>
    public static GameObject PowerButtonPrefab()
    {
        GameObject p = EngineHost.NewPrefab("PowerButton");
        p.layer = Ui.Layer;
        p.AddComponent<UISprite>().spriteName = "powerButton";
        p.AddComponent<BoxCollider>().size = new Vector3(120f, 120f, 1f);
        TweenScale ts = p.AddComponent<TweenScale>();
        ts.from = Vector3.zero;
        ts.to = Vector3.one;
        ts.duration = 0.2f;
        PowerButton pb = p.AddComponent<PowerButton>();
        pb.spBar = Ui.Sprite("spBar", p);
        pb.up = new int[] { 25, 15, 5 };
        pb.spNames = new string[] { "powerGreen", "powerYellow", "powerRed" };
        pb.spBar.spriteName = pb.spNames[0];
        Caption(pb.spBar, "labPowerButton", false);

        GameObject fx = EngineHost.NewPrefab("fxClick");
        fx.layer = Ui.Layer;
        fx.AddComponent<UISprite>();
        UISpriteAnimation anim = fx.AddComponent<UISpriteAnimation>();
        anim.namePrefix = "fxClick_";
        anim.frameCount = 6;
        anim.framesPerSecond = 20;
        pb.fxPrefabs.Add(fx);

        GameObject trail = EngineHost.NewPrefab("fxTrail");
        trail.layer = Ui.Layer;
        trail.AddComponent<UISprite>().spriteName = "fxTrail";
        pb.trailPrefab = trail;
        return p;
    }

    /// <summary>A map object: a prefab holding one sprite of the map atlas.</summary>
    public static GameObject SpritePrefab(string name, string spriteName)
    {
        GameObject p = EngineHost.NewPrefab(name);
        p.layer = Ui.Layer;
        UISprite sp = p.AddComponent<UISprite>();
        sp.spriteName = spriteName;
        sp.width = 64;
        sp.height = 64;
        return p;
    }

    public static UIAtlas Atlas(string name, GameObject parent)
    {
        return Ui.Add<UIAtlas>(name, parent);
    }

    public static AudioClip Clip(string name)
    {
        return new AudioClip(name);
    }
}
