/*
 * Holds the game's shared definitions: enums for scenes, bags, battle states, equipment, items,
 * NPC triggers and rewards, and generic callback delegate shapes. It also holds the static Def
 * class of constants for text keys, render depths, grid size, tile codes, directions and item and
 * equipment ids. Nothing here holds state or runs logic. Other code compares against these numbers
 * and strings, so changing one changes the meaning of any value already compared or kept
 * elsewhere.
 */
using UnityEngine;

/// <summary>
/// Ranks rise with the number, from Normal at 0 to Super at 3, so a larger value always means a
/// higher rank.
/// </summary>
public enum RateType
{
    Normal = 0, // 普通
    Good = 1, // 好
    High = 2, // 優
    Super = 3, // 超絕
}

/// <summary>
/// No values are given, so members count up from 0 in declaration order: Logo is 0 and GameEnd is
/// 6. Inserting a member shifts every later number.
/// </summary>
public enum SceneType
{
    Logo, // logo画面
    Loading, // 1单人2多人loading画面
    Cartoon, // 剧情画面
    MainMenu, // 主菜单画面
    StoryMode, // 剧情模式游戏中
    ClassicMode, // 经典模式游戏中
    GameEnd, // 捐赠画面
}

public enum BagType : int
{
    Equip = 0, // 装备包
    Item = 1, // 消耗品包
    Mission = 2, // 任务包
}

public enum BattleMode
{
    Classics = 0,
    Room = 1
}

/// <summary>
/// Numbered 0 to 8 in declaration order, with Winer and Loser placed after End.
/// </summary>
public enum BattleState
{
    None = 0,
    Begin = 1,
    HandleInput = 2,
    MoveForward = 3,
    ApplyAttack = 4,
    MoveBack = 5,
    End = 6,
    Winer = 7,
    Loser = 8
}

public enum BattleTurn
{
    Player = 0,
    Monster = 1
}

public enum DoorType
{
    Blue = 0,
    Yellow = 1,
    Red = 2,
    Black = 3
}

/// <summary>
/// Weapon is 1 here but 2 in EquipmentType, so casting a value from one of these two enums to the
/// other lands on the wrong member.
/// </summary>
public enum EquipType
{
    Unidefined = 0,
    Weapon = 1, // 武器
    Armor = 2, // 防具
    Other = 3, // 装饰品
}

public enum EquipmentType
{
    Unknown = 0,
    Head = 1,
    Weapon = 2,
    Cuirass = 3
}

public enum ConsumableType
{
    Undefined = 0,
    DoorKey = 1, // 钥匙
    YaoShui = 2 // 药水
}

public enum ItemType
{
    Undefined = 0,
    Equips = 1,
    Consumables = 2,
    Mission = 3,
    Other = 4
}

public enum MissionType
{
    Main = 0,
    Daily = 1,
    Achievement = 2
}

/// <summary>
/// Explicit values run 0 to 10 with no gaps, but the entries from SetAsWay onward come after Other.
/// </summary>
public enum NPCTriggerType
{
    Dialog = 0,
    Battle = 1,
    Transmission = 2,
    Mission = 3,
    Shop = 4,
    Other = 5,
    SetAsWay = 6,
    UpAtk30 = 7,
    UpDef30 = 8,
    Exp500ToAtk120 = 9,
    Glod500ToDef120 = 10
}

/// <summary>
/// Implicit numbering makes None 0 and Glod 1 here, while Glod is 0 in PayType, so the two enums
/// don't convert by value.
/// </summary>
public enum AwardType
{
    None,
    Glod,
    Diamond,
    Exp,
    Equipment
}

public enum PayType
{
    Glod,
    Diamond
}

/// <summary>
/// Callback is overloaded by generic arity for zero, one or two arguments; the CallbackBool forms
/// return a bool to whoever invokes them.
/// </summary>
public delegate void Callback();

public delegate void Callback<T>(T arg);

public delegate bool CallbackBool<T>(T arg);

public delegate void Callback<T, U>(T arg0, U arg1);

public delegate bool CallbackBool<T,U>(T arg0,U arg1);

/// <summary>
/// Every member is const, so each value is compiled into the code that uses it, and a change needs
/// those callers rebuilt.
/// </summary>
public static class Def
{
    public const string xuyaozhifu = "k586";
    public const string jinbi = "k580";
    public const string zuanshi = "k584";
    public const string buzu = "k585";
    public const string jinbibuzu = "k598";
    public const string zuanshibuzu = "k597";
    public const string beibaoyiman = "k595";
    public const string youqingtishi = "k596";
    public const string qingxuanzeqianghuaduixiang = "k599";
    public const string qianghuashibai = "k600";
    public const string gaizhuangbeiyimanji = "k601";
    public const string qianghuachenggong = "k602";
    public const string gongjilijia = "k592";
    public const string fangyulijia = "k593";
    public const string shengmingzhijia = "k594";
    public const string gongjilitisheng = "k603";
    public const string fangyulitisheng = "k604";
    public const string shengmingzhitisheng = "k605";

    public const string shifoujinruguanqia = "k612";
    public const string shifouhuicheng = "k613";
    public const string tongguanjuqingguanqikejiesuo = "k614";
    public const string dengjimaohao = "k615";
    public const string mingchengmaohao = "k589";
    public const string pinzhimaohao = "k590";
    public const string miaoshumaohao = "k591";
    public const string xiaoguomaohao = "k618";
    public const string jinengmingmaohao = "k619";
    public const string gaijinengyimanji = "k617";
    public const string jinengshengjichenggong = "k616";

    public const string goumaitishi = "k587";
    public const string goumai = "k583";
    public const string chushou = "k240";
    public const string chushoutishi = "k579";
    public const string shangchang = "k582";
    public const string yishangchang = "k581";
    public const string qinggoumaijuese = "k588";
    public const string goumaile = "k620";
    public const string goumaishibaichaguoyongyoushangxian = "k621";

    public const string wufalianjiedaoiTunesStore = "k622";

    public const string shifouqingchujingdianbanshuju = "k627";
    public const string qingchujingdianbanchenggong = "k628";

    public const string yaoshibuzu = "k629";
    public const string yaoshi = "k630";

    public const string xueliangbuzu = "k632";
    public const string shiyongchongshengshizijia = "k633";

    public const string shiyongyaoshi = "k631";

    public const string xueliang = "k201";
    public const string gongji = "k199";
    public const string fangyu = "k202";
    public const string duifangshibukezhanshengde = "k644";
    public const string shifoujinruzhandou = "k250";
    public const string huode = "k645";
    public const string StoryMode = "StoryMode";
    public const string ClassicMode = "ClassicMode";

    /// <summary>
    /// Depth layers ascend from 0 to 10 with gaps, so a new layer can fit between existing ones,
    /// such as 2 to 4 between bdDepth and caDepth.
    /// </summary>
    public const int bgDepth = 0;
    public const int bdDepth = 1;
    public const int caDepth = 5;
    public const int fxDepth = 6;
    public const int uiDepth = 10;

    /// <summary>
    /// Sentinel of -1, which lies outside the 0 to 3 range used by the direction constants below.
    /// </summary>
    public const int Undefined = -1;

    public const int Up = 0; // 上
    public const int Down = 1; // 下
    public const int Left = 2; // 左
    public const int Right = 3; // 右

    /// <summary>
    /// Empty and Way share the value 0, so a switch on these codes can't list both as case labels.
    /// </summary>
    public const int Empty = 0; // 路
    public const int Way = 0;
    public const int Building = 1; // 障碍物
    public const int Door = 2; // 门
    public const int Item = 3; // 道具
    public const int Monster = 4; // 怪物
    public const int Entrance = 5; // 人口出境
    public const int Npc = 6; // NPC
    public const int Events = 7; // 事件
    public const int Players = 8; // 人物
    public const int DengZhu = 9; // 瞪渚

    /// <summary>
    /// The grid is 11 columns by 8 rows, 88 cells in all.
    /// </summary>
    public const int xCount = 11; // 码数
    public const int yCount = 8; // 码数
    public const int defaultSize = 93; // 默认尺寸
    public const int defaultDepth = 3; // 默认简介
    public const int mapHeightOffset = 0; // 地图头部偏移对位
    public const int mapWidthOffset = 0; // 地图头部偏移对位

    /// <summary>
    /// This can be const only because UIBasicSprite.Type is an enum; a class-typed value could not
    /// be.
    /// </summary>
    public const UIBasicSprite.Type spType = UIBasicSprite.Type.Sliced; // 图片类型
    
    /// <summary>
    /// The boss flash time of 0.3 is half the 0.6 used for ordinary monsters.
    /// </summary>
    public const float bossLerp = 0.3f; // boss受攻击闪光时间
    public const float monsterLerp = 0.6f; // 怪物受攻击闪光时间

    public const int scaleInMap = 55; // 地图中缩放
    public const int offsetYInMap = -25; // 地图上相对y轴偏移
    public const int offsetZInMap = -5; // 地图上相对z轴偏移

    public const string PlayedCartoon = "playedCartoon"; // 存储是否播放动画的标志字符

    /// <summary>
    /// These ids are not in numeric order: after 1 to 4 the list holds 8 and 9, then 7, 5 and 6.
    /// </summary>
    public const int LanYaoShi = 1; // 蓝药剂
    public const int HuangYaoShi = 2;  // 黄药剂
    public const int HongYaoShi = 3; // 红药剂
    public const int XianHua = 4; // 献花
    public const int HongBaoShi = 8; // 红宝石
    public const int LanBaoShi = 9; // 蓝宝石
    public const int XiaoShengMingYaoShi = 7;
    public const int DaShengMingYaoShui = 5;
    public const int ChaoJiShengMingYaoShui = 6;

    /// <summary>
    /// These three ids lie well above the 1 to 9 and 20 to 32 ranges used by the other item and
    /// equipment constants.
    /// </summary>
    public const int ChongShengShiZiJia = 1100;

    public const int EXPx2 = 1002;
    public const int GLODx2 = 2004;

    // Boss
    public const string Boss1 = "boss1";
    public const string Boss2 = "boss2";
    public const string Boss3 = "boss3";
    public const string Boss4 = "boss4";
    public const string Boss5 = "boss5";
    public const string Boss6 = "boss6";
    public const string Boss7 = "boss7";

    public const string KillMonster = "monster";
    public const string FirstMilitiaDialog = "minbing1Diaolog";

    // achievement
    public const string BattleTimes = "battleTimes";
    public const string UseSkillTimes = "skillTimes";
    public const string StageClearTimes = "stageClearTimes";
    public const string fllowerCollection = "fllowerCollected";
    public const string ExtractEquipmentTimes1 = "extractEquipmentTimes1";
    public const string ExtractEquipmentTimes2 = "extractEquipmentTimes2";
    public const string ExtractEquipmentTimes3 = "extractEquipmentTimes3";
    public const string ExtractEquipmentTimes4 = "extractEquipmentTimes4";

    // 装备类型
    public const int TieJian = 20;
    /// <summary>
    /// Together with TieJian, these equipment ids run from 20 to 32 with no gaps.
    /// </summary>
    public const int TieDun = 21;
    public const int FeiYi = 22;
    public const int DaJinBi = 23;
    public const int ShiZiJia = 24;
    public const int FeiXie = 25;
    public const int ChuTou = 26;
    public const int ShengShui = 27;

    public const int HaoJian = 28;
    public const int HaoDun = 29;
    public const int ShengJian = 30;
    public const int ShengDun = 31;
    public const int ShengGuangShu = 32;

    public const int ShopF4 = 2; // 炼金商店
    public const int ShopF12 = 3; // 铁匠铺
}
