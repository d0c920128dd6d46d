/*
 * Keeps the player's persistent state in one Unity singleton: gold, diamonds, owned items, and
 * each role's level, health, experience and equipment. Stats are derived from the per-level base
 * profiles that roleMgr supplies. Awake runs the load order: VersionCheck decides replaceData,
 * then the profile, item list, preferences and missions are loaded, and when replaceData is true
 * defaults are written over the save files. Most per-role methods come as a pair, one taking an
 * index and one using profile.currentRole, and both go through GetRoleProfile and
 * GetRoleProfileInDB. Gold and diamond changes refresh stored MD5 strings that CheckGlod and
 * CheckDiamond compare against the live values, and SaveDatas writes the data back on quit or
 * pause unless loading the profile failed.
 */
using System.Collections.Generic;

using UnityEngine;

public class UserManager : MonoSingleton<UserManager>
{
    public const string hpvalue = "CgkIn-b0paILEAIQGQ";

    public const string attackvalue = "CgkIn-b0paILEAIQGg";

    public const string defensevalue = "CgkIn-b0paILEAIQGw";

    public const string journeyon = "CgkIn-b0paILEAIQAQ";

    public const string mountainsshaking = "CgkIn-b0paILEAIQAg";

    public const string meltdown = "CgkIn-b0paILEAIQAw";

    public const string freezingland = "CgkIn-b0paILEAIQBA";

    public const string ghostwalking = "CgkIn-b0paILEAIQBQ";

    public const string armorcity = "CgkIn-b0paILEAIQBg";

    public const string lordofheavencity = "CgkIn-b0paILEAIQBw";

    public const string firstfight = "CgkIn-b0paILEAIQCA";

    public const string slayingjoy = "CgkIn-b0paILEAIQCQ";

    public const string becomeanadept = "CgkIn-b0paILEAIQCg";

    public const string keepslaying = "CgkIn-b0paILEAIQCw";

    public const string crazyslaughter = "CgkIn-b0paILEAIQDA";

    public const string firstslaughter = "CgkIn-b0paILEAIQDQ";

    public const string firstgrownup = "CgkIn-b0paILEAIQDg";

    public const string asayoungman = "CgkIn-b0paILEAIQDw";

    public const string asasoldier = "CgkIn-b0paILEAIQEA";

    public const string becomeaworrier = "CgkIn-b0paILEAIQEQ";

    public const string worriersblade = "CgkIn-b0paILEAIQEg";

    public const string fightwithgod = "CgkIn-b0paILEAIQEw";

    public const string nomorealone = "CgkIn-b0paILEAIQFA";

    public const string fighttogether = "CgkIn-b0paILEAIQFQ";

    public const string skilleduse = "CgkIn-b0paILEAIQFg";

    public const string massiveinjury = "CgkIn-b0paILEAIQFw";

    public const string armageddon = "CgkIn-b0paILEAIQGA";

    /// <summary>
    /// VersionCheck compares this with the flag saved on disk; a different or unreadable saved flag
    /// leaves replaceData true, and this flag is written back each time.
    /// </summary>
    public VersionFlag versionFlag = new VersionFlag();

    /// <summary>
    /// Awake replaces this with the instance LoadUserProfileInRT reads, so a reference taken before
    /// Awake ends points to the discarded default.
    /// </summary>
    public UserProfile profile = new UserProfile();

    /// <summary>
    /// Filled from the saved UserPrefsData in LoadUserPrefs, or written out as it stands when data
    /// is replaced.
    /// </summary>
    public UserPrefs userPrefs = new UserPrefs();

    /// <summary>
    /// Invoked after UpdateGlod changes gold; a zero change does not invoke it.
    /// </summary>
    public EventDelegate.Callback onUpdateGlod;

    /// <summary>
    /// Invoked after UpdateDiamond changes diamonds; a zero change does not invoke it.
    /// </summary>
    public EventDelegate.Callback onUpdateDiamond;

    /// <summary>
    /// SetHealth invokes this on every call, including calls made through UpdateHealth, while
    /// ResetHealth changes health without invoking it.
    /// </summary>
    public EventDelegate.Callback onUpdateHelath;

    /// <summary>
    /// Set to true only at the end of Awake, after every load step has run.
    /// </summary>
    [HideInInspector]
    public bool loadedDatas = false;

    /// <summary>
    /// Source of the per-level base role profiles; Awake calls Hash on it before loading and sets
    /// the field to null at its end.
    /// </summary>
    public RoleManager roleMgr;

    /// <summary>
    /// Lookup of monster roles by key for the monster methods below; not assigned in this class.
    /// </summary>
    [HideInInspector]
    public RoleManager monsterMgr;

    /// <summary>
    /// Resolves the equipment keys held in StringPairInt pairs to Equipment records whose profiles
    /// feed the stat calculations.
    /// </summary>
    [HideInInspector]
    public EquipmentManager equipMgr;
 
    /// <summary>
    /// Loaded at the end of Awake and saved by SaveDatas unless
    /// SettingMenu.notSaveMissionsAndUserPrefs is set.
    /// </summary>
    public MissionManager missionMgr;

    #region 作弊修复相关

    static Dictionary<string, int> dici_fb;
    static Dictionary<string, int> dici_fbic;

    /// <summary>
    /// Set when neither the saved profile nor the default one could be loaded; while it is true,
    /// quit and pause skip saving, so the failed state is not written over the files.
    /// </summary>
    public static bool loadProfileError = false;

    /// <summary>
    /// MD5 string of gold recorded when gold was last loaded or changed through UpdateGlod; only
    /// this class sets it.
    /// </summary>
    public string glodMD5Hash
    {
        get;
        private set;
    }

    /// <summary>
    /// Recomputed from the current profile.glod on each read, so it differs from glodMD5Hash
    /// whenever gold was changed without going through UpdateGlod.
    /// </summary>
    public string chkGlodMD5Hash
    {
        get
        {
            return Aho.CreateMD5Hash(profile.glod.ToString());
        }
    }

    /// <summary>
    /// After UpdateGlod(100) both hashes come from the same value and this returns true, but
    /// assigning profile.glod directly makes it false.
    /// </summary>
    public bool CheckGlod()
    {
        return glodMD5Hash == chkGlodMD5Hash;
    }
    #endregion

    #region 作弊修复相关

    /// <summary>
    /// MD5 string of diamonds recorded when they were last loaded or changed through UpdateDiamond.
    /// </summary>
    public string diamondMD5Hash
    {
        get;
        private set;
    }

    /// <summary>
    /// Recomputed from profile.diamond on each read.
    /// </summary>
    public string chkDiamondMD5Hash
    {
        get
        {
            return Aho.CreateMD5Hash(profile.diamond.ToString());
        }
    }

    /// <summary>
    /// False when profile.diamond was changed without going through UpdateDiamond.
    /// </summary>
    public bool CheckDiamond()
    {
        return diamondMD5Hash == chkDiamondMD5Hash;
    }
    #endregion

    /// <summary>
    /// True when saved data is to be overwritten by defaults; Awake sets it before VersionCheck,
    /// which clears it only when the saved version flag matches versionFlag.ver.
    /// </summary>
    public bool replaceData
    {
        get;
        private set;
    }

    /// <summary>
    /// Calling this before Awake has no lasting effect, because Awake and VersionCheck assign the
    /// flag again.
    /// </summary>
    public void ResetReplaceData()
    {
        replaceData = false;
    }

    /// <summary>
    /// 装备强化
    /// </summary>
    public void LevelUpEquipment(int index)
    {
        // Raises the stored level of the bag item at index by one, with no upper bound; an index
        // outside the bag throws.
        profile.equipmentsInBag[index].val++;
    }

    public void PutInBag(StringPairInt spi)
    {
        // Appends without checking for duplicates, so the same pair can be present twice.
        profile.equipmentsInBag.Add(spi);
    }

    /// <summary>
    /// Returns the argument and removes its first match when Contains finds it; otherwise it logs
    /// an error and returns null. Matching follows StringPairInt's Equals.
    /// </summary>
    public StringPairInt RemoveFromBag(StringPairInt spi)
    {
        StringPairInt result = null;

        if (profile.equipmentsInBag.Contains(spi))
        {
            result = spi;
            profile.equipmentsInBag.Remove(spi);
        }
        else
        {
            Debug.LogError(233);
        }

        return result;
    }

    /// <summary>
    /// Removes by position and returns the removed pair; an out-of-range index throws instead of
    /// returning null.
    /// </summary>
    public StringPairInt RemoveFromBag(int index)
    {
        StringPairInt spi = profile.equipmentsInBag[index];
        profile.equipmentsInBag.RemoveAt(index);
        return spi;
    }

    public EquipmentProfile GetEquipmentProfileInDB(string key)
    {
        return GetEquipmentInDB(key).profile;
    }

    public Equipment GetEquipmentInDB(string key)
    {
        return equipMgr.GetEquipment(key);
    }

    #region 用户信息
    /// <summary>
    /// 更改钻石数量
    /// </summary>
    public int UpdateDiamond(int diamondUp)
    {
        // A zero change returns early, so neither the hash nor onUpdateDiamond is touched.
        if (diamondUp == 0)
        {
            return profile.diamond;
        }

        // Clamps to 0..999999: 10 diamonds with diamondUp -25 become 0, and 999990 with +50 become
        // 999999.
        profile.diamond = Mathf.Clamp(profile.diamond + diamondUp, 0, 999999);
        // The hash is refreshed right after the write; without it, CheckDiamond would report this
        // change as a mismatch.
        diamondMD5Hash = chkDiamondMD5Hash;

        if (onUpdateDiamond != null)
        {
            onUpdateDiamond();
        }

        return profile.diamond;
    }

    /// <summary>
    /// 更改金币数量
    /// </summary>
    public int UpdateGlod(int glodUp)
    {
        // As with diamonds, a zero change skips the hash refresh and the callback.
        if (glodUp == 0)
        {
            return profile.glod;
        }

        // Clamps to 0..999999, so overspending leaves 0 rather than a negative balance.
        profile.glod = Mathf.Clamp(profile.glod + glodUp, 0, 999999);
        // Keeps CheckGlod true after this change.
        glodMD5Hash = chkGlodMD5Hash;

        if (onUpdateGlod != null)
        {
            onUpdateGlod();
        }

        return profile.glod;
    }

    /// <summary>
    /// Uses 999 as the cap on the amount.
    /// </summary>
    public int UpdateItemNumber(int hashId, int numUp)
    {
        return UpdateItemNumber(hashId, numUp, 999);
    }

    /// <summary>
    /// Finds the first entry with hashId, clamps its amount into 0..max and returns it; an unknown
    /// id gets a new entry starting from zero. An amount of 998 with numUp 5 and max 999 gives 999,
    /// and a new id with numUp -3 is added with amount 0, so an entry can exist with nothing in it.
    /// </summary>
    public int UpdateItemNumber(int hashId, int numUp, int max)
    {
        ItemData data = null;
        bool findOne = false;

        for (int i = 0, imax = itemOwn.Count; i < imax; i++)
        {
            data = itemOwn[i];
            if (data.hashId == hashId)
            {
                data.amount = Mathf.Clamp(data.amount + numUp, 0, max);
                findOne = true;
                break;
            }
        }

        if (!findOne)
        {
            data = new ItemData();
            data.hashId = hashId;
            data.amount = Mathf.Clamp(0 + numUp, 0, max);

            itemOwn.Add(data);
        }

        return data.amount;
    }

    /// <summary>
    /// True when an entry with this hashId exists, even if its amount is zero, since
    /// UpdateItemNumber keeps entries at zero.
    /// </summary>
    public bool HasItem(int hashId)
    {
        ItemData data = null;

        for (int i = 0, imax = itemOwn.Count; i < imax; i++)
        {
            data = itemOwn[i];
            if (data.hashId == hashId)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns Consts.ZERO for an id that has no entry.
    /// </summary>
    public int GetItemNumber(int hashId)
    {
        ItemData data = null;

        for (int i = 0, imax = itemOwn.Count; i < imax; i++)
        {
            data = itemOwn[i];
            if (data.hashId == hashId)
            {
                return data.amount;
            }
        }

        return Consts.ZERO;
    }

    /// <summary>
    /// Owned items keyed by hashId; LoadItemOwnData replaces the whole list and SaveItemOwnData
    /// writes it.
    /// </summary>
    private List<ItemData> itemOwn = new List<ItemData>();

    /// <summary>
    /// The three health potion names are usable only while health is below max, and
    /// ChongShengShiZiJia only at zero health or less; DoubleExpYaoShui and unknown names return
    /// false.
    /// </summary>
    public bool CanUseItem(string itemName)
    {
        bool result = false;

        switch (itemName)
        {
            case "XiaoHongYaoShui":
            case "ZhongHongYaoShui":
            case "DaHongYaoShui":
                int curHP = GetHealth();
                int maxHP = GetMaxHealth();

                if (curHP < maxHP)
                {
                    result = true;
                }
                break;

            case "DoubleExpYaoShui":
                break;

            case "ChongShengShiZiJia":
                if (GetHealth() <= Consts.ZERO)
                {
                    result = true;
                }
                break;

            default:

                break;
        }

        return result;
    }

    /// <summary>
    /// Applies the effect only; it neither checks CanUseItem nor changes the item amount.
    /// </summary>
    public void UseItem(string itemName)
    {
        switch (itemName)
        {
            case "XiaoHongYaoShui":
                int maxHP = GetMaxHealth();
                // Heals a quarter of max health, rounded: a max of 130 gives 32.5, which
                // Mathf.RoundToInt rounds to the even 32, and SetHealth then caps the result at
                // max.
                int upHP = Mathf.RoundToInt(0.25f * maxHP);
                UpdateHealth(upHP);
                break;

            case "ZhongHongYaoShui":
                int maxHP_2 = GetMaxHealth();
                // Heals half of max health, so 100 when max is 200.
                int upHP_2 = Mathf.RoundToInt(0.5f * maxHP_2);
                UpdateHealth(upHP_2);
                break;

            case "DaHongYaoShui":
                // Adds the full max health; because SetHealth clamps, health ends at max from any
                // starting value.
                UpdateHealth(GetMaxHealth());
                break;

            case "DoubleExpYaoShui":

                break;

            case "ChongShengShiZiJia":
                // Same full refill as DaHongYaoShui, applied once health has reached zero.
                UpdateHealth(GetMaxHealth());
                break;

            default:

                break;
        }
    }

    /// <summary>
    /// Returns a multiplier of 2 when an entry for item 1002 exists, else 1; since HasItem ignores
    /// amount, an entry with zero amount still counts.
    /// </summary>
    public int GetExpAwardRank()
    {
        return HasItem(1002) ? 2 : 1;
    }

    /// <summary>
    /// Returns 2 when an entry for item 2004 exists, else 1, on the same terms as GetExpAwardRank.
    /// </summary>
    public int GetGlodAwardRank()
    {
        return HasItem(2004) ? 2 : 1;
    }

    #endregion
    #region MissionManager
    public List<Mission> GetMissionList(MissionType type)
    {
        return missionMgr.GetMissionList(type);
    }

    /// <summary>
    /// Finds the highest skill level of the current role, never below Consts.ONE because maxLv
    /// starts there; an empty skill list gives Consts.ONE.
    /// </summary>
    public int GetSkillMaxLv()
    {
        RoleProfile roleProfile = GetRoleProfile();

        List<StringPairInt> spiList = roleProfile.skillList;


        int maxLv = Consts.ONE;

        for (int i = 0, imax = spiList.Count; i < imax; i++)
        {
            if (spiList[i].val > maxLv)
            {
                maxLv = spiList[i].val;
            }
        }

        return maxLv;
    }

    #endregion
    #region 怪物信息

    public Role GetMonsterInDB(string key)
    {
        return monsterMgr.GetRole(key);
    }

    /// <summary>
    /// Returns the monster's first profile as stored, not a Clone of it, or null for an unknown
    /// key.
    /// </summary>
    public RoleProfile GetMonsterProfileInDB(string key)
    {
        Role role = monsterMgr.GetRole(key);

        if (role != null)
        {
            return role.profileList[Consts.ZERO];
        }
        return null;
    }

    /// <summary>
    /// Returns a Clone of the first profile for callers that change it, or null for an unknown key.
    /// </summary>
    public RoleProfile CloneMonsterProfileInDB(string key)
    {
        Role role = monsterMgr.GetRole(key);

        if (role != null)
        {
            return role.profileList[Consts.ZERO].Clone();
        }
        return null;
    }
    #endregion   
    #region RoleProfile
    /// <summary>
    /// 获取拥有的角色个数
    /// </summary>
    /// <returns>个数</returns>
    public int GetRoleOwnNumber()
    {
        // Counts entries of lockingStates greater than zero; zero and negative values count as not
        // owned.
        List<int> lockingStates = profile.lockingStates;

        int number = 0;

        for (int i = 0, imax = lockingStates.Count; i < imax; i++)
        {
            if (lockingStates[i] > 0)
            {
                number++;
            }
        }

        return number;
    }

    /// <summary>
    /// 设置载入的角色
    /// </summary>
    public void SetCurrentRole(int index)
    {
        // Stores the index without a range check; the current-role overloads later index roleList
        // and roleKeys with it.
        profile.currentRole = index;
    }

    /// <summary>
    /// 获取载入的角色索引
    /// </summary>
    public int GetCurrentRole()
    {
        return profile.currentRole;
    }

    /// <summary>
    /// 获取当前生命值比例
    /// </summary>
    /// <returns>生命值比例</returns>
    public float GetHealthAmount()
    {
        return GetHealthAmount(profile.currentRole);
    }

    /// <summary>
    /// 获取生命值比例
    /// </summary>
    /// <returns>生命值比例</returns>
    public float GetHealthAmount(int index)
    {
        // Divides current health by max health as a float; the 1f factor avoids integer division,
        // so 45 of 60 gives 0.75 instead of 0. A max of zero gives infinity or NaN.
        return (1f * GetHealth(index) / GetMaxHealth(index));
    }


    /// <summary>
    /// 前置角色卸下头盔
    /// 会修改角色属性为脱掉头盔的状态
    /// </summary>
    /// <param name="index">角色索引</param>
    public StringPairInt UnEquipHead(int index)
    {
        // Clears the slot and returns the former pair, which may be null. It does not put the pair
        // back in the bag; max health drops because GetMaxHealth reads the head slot each time.
        RoleProfile roleProfile = GetRoleProfile(index);

        StringPairInt spi = roleProfile.head;

        roleProfile.head = null;

        return spi;
    }


    /// <summary>
    /// 脱下武器
    /// </summary>
    public StringPairInt UnEquipWeapon(int index)
    {
        // Returns the old weapon and clears the slot; stored damage stays unchanged until
        // UpdateRoleDamageAndDefence or ResetRoleDamage runs.
        RoleProfile roleProfile = GetRoleProfile(index);

        StringPairInt spi = roleProfile.weapon;

        roleProfile.weapon = null;

        return spi;
    }

    /// <summary>
    /// 脱下胸甲
    /// </summary>
    public StringPairInt UnEquipCuirass(int index)
    {
        // Returns the old cuirass and clears the slot; stored defence stays unchanged until it is
        // recalculated.
        RoleProfile roleProfile = GetRoleProfile(index);

        StringPairInt spi = roleProfile.cuirass;

        roleProfile.cuirass = null;

        return spi;
    }

    /// <summary>
    /// 装备头盔
    /// </summary>
    public void EquipHead(int index, StringPairInt head)
    {
        // Overwrites the slot without returning the previous pair, so that pair is lost unless
        // UnEquipHead took it first.
        RoleProfile roleProfile = GetRoleProfile(index);

        roleProfile.head = head;
    }

    /// <summary>
    /// 装备武器
    /// </summary>
    public void EquipWeapon(int index, StringPairInt weapon)
    {
        // Replaces the weapon without touching damage; a recalculation applies it.
        RoleProfile roleProfile = GetRoleProfile(index);

        roleProfile.weapon = weapon;
    }

    /// <summary>
    /// 装备胸甲
    /// </summary>
    public void EquipCuirass(int index, StringPairInt cuirass)
    {
        // Replaces the cuirass without touching defence; a recalculation applies it.
        RoleProfile roleProfile = GetRoleProfile(index);

        roleProfile.cuirass = cuirass;
    }

    /// <summary>
    /// 获取角色头盔
    /// </summary>
    public StringPairInt GetHead(int index)
    {
        RoleProfile roleProfile = GetRoleProfile(index);

        return roleProfile.head;
    }

    /// <summary>
    /// 获取角色武器
    /// </summary>
    public StringPairInt GetWeapon(int index)
    {
        RoleProfile roleProfile = GetRoleProfile(index);

        return roleProfile.weapon;
    }

    /// <summary>
    /// 获取角色胸甲
    /// </summary>
    public StringPairInt GetCuirass(int index)
    {
        RoleProfile roleProfile = GetRoleProfile(index);

        return roleProfile.cuirass;
    }

    /// <summary>
    /// 获取等级
    /// </summary>
    public int GetLv()
    {
        return GetRoleProfile().level;
    }

    /// <summary>
    /// 获取等级
    /// </summary>
    public int GetLv(int index)
    {
        return GetRoleProfile(index).level;
    }

    /// <summary>
    /// 获取攻击力
    /// </summary>
    public int GetDamage()
    {
        return GetRoleProfile().damage;
    }

    /// <summary>
    /// 以索引方式获取攻击力
    /// </summary>
    public int GetDamage(int index)
    {
        return GetRoleProfile(index).damage;
    }

    /// <summary>
    /// 获取防御力
    /// </summary>
    public int GetDefence()
    {
        return GetRoleProfile().defence;
    }

    /// <summary>
    /// 以索引方式获取防御力
    /// </summary>
    public int GetDefence(int index)
    {
        return GetRoleProfile(index).defence;
    }


    /// <summary>
    /// 获取基本Role信息
    /// 基本Role信息也就是来自编辑时指定的Role信息
    /// </summary>
    /// <returns>Role数据</returns>
    public Role GetRoleInDB(string key)
    {
        return roleMgr.GetRole(key);
    }


    /// <summary>
    /// 获取基本Role信息
    /// 基本Role信息也就是来自编辑时指定的Role信息
    /// </summary>
    /// <returns>Role数据</returns>
    public Role GetRoleInDB()
    {
        // Looks up the current role's key.
        return roleMgr.GetRole(GetRoleKey());
    }

    /// <summary>
    /// 重设角色攻击力
    /// </summary>
    public int ResetRoleDamage()
    {
        // Rebuilds the current role's damage from the base profile for its level, adds the weapon
        // bonus from EquipmentManager.CalculateHealth and 3 per red gem, then stores it. A base of
        // 20, a bonus of 8 and 2 red gems give 34.
        RoleProfile roleProfile = GetRoleProfile();
        RoleProfile roleProfileInDB = GetRoleProfileInDB();

        int damage = roleProfileInDB.damage;

        StringPairInt spi = roleProfile.weapon;
        EquipmentProfile equipProfile = null;

        if (!StringPairInt.IsNullOrEmpty(spi))
        {
             Equipment equip = equipMgr.GetEquipment(spi.key);
            if (equip != null)
            {
                equipProfile = equip.profile;
                if (equipProfile != null)
                {
                    // The stored level val is passed as val + 1, so an item at level 0 is
                    // calculated as level 1.
                    damage += EquipmentManager.CalculateHealth(spi.val + 1, equipProfile.damage);
                }
                else Debug.LogWarning(233);
            }
            else
            {
                Debug.LogWarning("Not Find Equip In DB : " + spi.key);
            }
        }

        #region 算上宝石
        damage += roleProfile.red * 3;
        #endregion

        roleProfile.damage = damage;

        return damage;
    }

    /// <summary>
    /// Defence counterpart of ResetRoleDamage, using the cuirass slot and blue gems: a base of 10,
    /// a cuirass bonus of 6 and 1 blue gem give 19.
    /// </summary>
    public int ResetRoleDefence()
    {
        RoleProfile roleProfile = GetRoleProfile();
        RoleProfile roleProfileInDB = GetRoleProfileInDB();

        int defence = roleProfileInDB.defence;

        StringPairInt spi = roleProfile.cuirass;
        EquipmentProfile equipProfile = null;

        if (!StringPairInt.IsNullOrEmpty(spi))
        {
            Equipment equip = equipMgr.GetEquipment(spi.key);
            if (equip != null)
            {
                equipProfile = equip.profile;
                if (equipProfile != null)
                {
                    defence += EquipmentManager.CalculateHealth(spi.val + 1, equipProfile.defence);
                }
                else Debug.LogWarning(233);
            }
            else Debug.LogWarning(233);
        }

        // Stored before the gems are added, then raised in place below, so both the field and the
        // return value include the gems.
        roleProfile.defence = defence;

        #region 算上宝石
        // Each blue gem adds 3 defence.
        roleProfile.defence += roleProfile.blue * 3;
        #endregion

        return roleProfile.defence;
    }

    /// <summary>
    /// 以当前需要装备的属性，重设角色攻击力与防御力
    /// </summary>
    /// <returns>角色</returns>
    public RoleProfile UpdateRoleDamageAndDefence()
    {
        return UpdateRoleDamageAndDefence(profile.currentRole);
    }

    /// <summary>
    /// 以当前需要装备的属性，重设角色攻击力与防御力
    /// </summary>
    /// <param name="index">索引</param>
    /// <returns>角色</returns>
    public RoleProfile UpdateRoleDamageAndDefence(int index)
    {
        // Recomputes both stats for the role at index in one pass, the same way the two Reset
        // methods do for the current role, and returns the changed profile. The stat getters only
        // read stored fields, so this runs after equipment or gem changes.
        RoleProfile roleProfile = GetRoleProfile(index);
        RoleProfile roleProfileInDB = GetRoleProfileInDB(index);

        int damage = roleProfileInDB.damage;

        StringPairInt spi = roleProfile.weapon;
        EquipmentProfile equipProfile = null;

        if (!StringPairInt.IsNullOrEmpty(spi))
        {
            Equipment equip = equipMgr.GetEquipment(spi.key);
            if (equip != null)
            {
                equipProfile = equip.profile;
                if (equipProfile != null)
                {
                    damage += EquipmentManager.CalculateHealth(spi.val + 1, equipProfile.damage);
                }
                else Debug.LogWarning(233);
            }
            else Debug.LogWarning(233);
        }

        roleProfile.damage = damage;

        int defence = roleProfileInDB.defence;

        spi = roleProfile.cuirass;
        equipProfile = null;

        if (!StringPairInt.IsNullOrEmpty(spi))
        {
            Equipment equip = equipMgr.GetEquipment(spi.key);
            if (equip != null)
            {
                equipProfile = equip.profile;
                if (equipProfile != null)
                {
                    defence += EquipmentManager.CalculateHealth(spi.val + 1, equipProfile.defence);
                }
                else Debug.LogWarning(233);
            }
            else Debug.LogWarning(233);
        }

        roleProfile.defence = defence;

        #region 算上宝石
        // Gems are added last, so each stat is base plus equipment plus 3 per gem.
        roleProfile.damage += roleProfile.red * 3;
        roleProfile.defence += roleProfile.blue * 3;
        #endregion

        return roleProfile;
    }

    /// <summary>
    /// 获取角色名称
    /// </summary>
    /// <param name="index">角色索引</param>
    public string GetRoleName(int index)
    {
        // In Chinese the name is the role record's nameKey; in any other language the role key
        // itself is returned.
        if (Localization.language == "Chinese")
        {
            return GetRoleInDB(GetRoleKey(index)).nameKey;
        }
        else return GetRoleKey(index);
    }

    /// <summary>
    /// 获取当前的角色属性
    /// </summary>
    /// <returns>角色属性</returns>
    public RoleProfile GetRoleProfile()
    {
        return GetRoleProfile(profile.currentRole);
    }

    /// <summary>
    /// 获取当前角色的key
    /// </summary>
    public string GetRoleKey()
    {
        // Throws if currentRole is outside roleKeys.
        return profile.roleKeys[profile.currentRole];
    }

    /// <summary>
    /// 根据角色索引获取角色的key
    /// </summary>
    public string GetRoleKey(int index)
    {
        return profile.roleKeys[index];
    }

    /// <summary>
    /// 根据角色索引获取角色属性
    /// </summary>
    /// <param name="index">角色索引</param>
    /// <returns>角色属性</returns>
    public RoleProfile GetRoleProfile(int index)
    {
        // Logs an error for an empty list or for an index outside 0..Count-1, then indexes anyway,
        // so those cases still throw after the log.
        int s = profile.roleList.Count;

        if (s == 0)
        {
            Debug.LogError("No Role Datas In Database ?");
        }
        else if (index < 0 || index >= s)
        {
            Debug.LogError(string.Format("Out Of Range[{0}]", index));
        }

        return profile.roleList[index];
    }

    /// <summary>
    /// 获取角色属性，基本属性信息也就是来自编辑时指定的角色信息
    /// </summary>
    /// <returns>角色属性</returns>
    public RoleProfile GetRoleProfileInDB()
    {
        return GetRoleProfileInDB(profile.currentRole);
    }

    /// <summary>
    /// 获取角色属性，基本属性信息也就是来自编辑时指定的角色信息
    /// </summary>
    /// <param name="index">角色索引</param>
    /// <returns>角色属性</returns>
    public RoleProfile GetRoleProfileInDB(int index)
    {
        // The base profile is chosen by role key and the role's current level, so it changes as
        // the role levels up.
        return GetRoleProfileInDB(GetRoleKey(index), GetRoleProfile(index).level);
    }

    /// <summary>
    /// 获取角色属性，基本属性信息也就是来自编辑时指定的角色信息
    /// </summary>
    /// <param name="key">角色KEY</param>
    /// <param name="lv">等级</param>
    /// <returns>角色属性</returns>
    public RoleProfile GetRoleProfileInDB(string key, int lv)
    {
        // Level lv maps to profileList[lv - 1], so level 1 reads element 0; an unknown key returns
        // null.
        RoleProfile roleProfile = null;

        int index = lv - 1;
        Role role = roleMgr.GetRole(key);
        if (role != null)
        {
            List<RoleProfile> profileList = role.profileList;
            int s = profileList.Count;

            // Clamps an out-of-range index into 0..99: level 0 or below reads element 0, and level
            // 150 becomes index 99.
            if (index < Consts.ZERO || index >= s)
            {
                index = Mathf.Clamp(index, Consts.ZERO, 99);
            }

            roleProfile = profileList[index];
        }


        return roleProfile;
    }

    /// <summary>
    /// Experience field of the base profile, which UpdateExp uses as the amount needed for the next
    /// level.
    /// </summary>
    public int GetExpInDB()
    {
        return GetRoleProfileInDB().experience;
    }

    public int GetExpInDB(int index)
    {
        return GetRoleProfileInDB(index).experience;
    }

    /// <summary>
    /// 获取角色经验
    /// </summary>
    /// <returns>经验</returns>
    public int GetExp()
    {
        return GetRoleProfile().experience;
    }

    /// <summary>
    /// 获取角色经验
    /// </summary>
    /// <param name="index">角色索引</param>
    /// <returns>经验</returns>
    public int GetExp(int index)
    {
        return GetRoleProfile(index).experience;
    }

    /// <summary>
    /// 更改角色经验
    /// </summary>
    /// <param name="expUp">提升经验</param>
    /// <returns>提升后的角色经验</returns>
    public int UpdateExp(int expUp)
    {
        return UpdateExp(profile.currentRole, expUp);
    }

    /// <summary>
    /// 更改角色经验
    /// </summary>
    /// <param name="index">角色索引</param>
    /// <param name="expUp">提升经验</param>
    /// <returns>提升后的角色经验</returns>
    public int UpdateExp(int index, int expUp)
    {
        // Adds expUp. When experience reaches the threshold for the current level, it subtracts
        // that threshold and raises the level, then recurses with zero so several levels can be
        // gained at once. With experience 90, threshold 100 and a gain of 250, it holds 340, then
        // 240 at the next level, and continues until it is below that level's threshold.
        RoleProfile roleProfile = GetRoleProfile(index);
        RoleProfile roleProfileInDB = GetRoleProfileInDB(index);

        roleProfile.experience += expUp;

        if (roleProfile.experience >= roleProfileInDB.experience)
        {
            roleProfile.experience -= roleProfileInDB.experience;
            roleProfile.level++;

            // The level stays at 100, but surplus experience is still subtracted on each pass.
            if (roleProfile.level > 100)
            {
                roleProfile.level = 100;
            }

            // The recursive call with zero re-checks against the new level's threshold.
            UpdateExp(index, Consts.ZERO);
        }

        return roleProfile.experience;
    }

    /// <summary>
    /// 设置角色生命值
    /// </summary>
    /// <param name="health">生命值</param>
    /// <returns>设置后的生命值</returns>
    public int SetHealth(int health)
    {
        return SetHealth(profile.currentRole, health);
    }

    /// <summary>
    /// 设置角色生命值
    /// </summary>
    /// <param name="index">角色索引</param>
    /// <param name="health">生命值</param>
    /// <returns>设置后的生命值</returns>
    public int SetHealth(int index, int health)
    {
        // Clamps into 0..max health including equipment, so 150 with a max of 120 stores 120 and
        // -5 stores 0, then raises onUpdateHelath.
        int currentHP = Mathf.Clamp(health, Consts.ZERO, GetMaxHealth(index));

        RoleProfile roleProfile = GetRoleProfile(index);
        roleProfile.health = currentHP;

        if (onUpdateHelath != null)
        {
            onUpdateHelath();
        }

        return currentHP;
    }

    /// <summary>
    /// 更改角色生命值
    /// </summary>
    /// <param name="healthUp">生命值</param>
    /// <returns>更改后的生命值</returns>
    public int UpdateHealth(int healthUp)
    {
        return UpdateHealth(profile.currentRole, healthUp);
    }

    /// <summary>
    /// 更改角色生命值
    /// </summary>
    /// <param name="index">角色索引</param>
    /// <param name="healthUp">生命值</param>
    /// <returns>更改后的生命值</returns>
    public int UpdateHealth(int index, int healthUp)
    {
        // Adds to current health and leaves clamping and the callback to SetHealth.
        return SetHealth(index, GetHealth(index) + healthUp);
    }

    /// <summary>
    /// 获取角色生命值
    /// </summary>
    /// <returns>生命值</returns>
    public int GetHealth()
    {
        return GetRoleProfile().health;
    }

    /// <summary>
    /// 获取角色生命值
    /// </summary>
    /// <param name="index">角色索引</param>
    /// <returns>生命值</returns>
    public int GetHealth(int index)
    {
        return GetRoleProfile(index).health;
    }

    /// <summary>
    /// 重设角色血量为最大血量
    /// </summary>
    /// <returns>最大血量</returns>
    public int ResetHealth()
    {
        return ResetHealth(profile.currentRole);
    }

    /// <summary>
    /// 重设角色血量为最大血量
    /// </summary>
    /// <param name="index">索引</param>
    /// <returns>最大血量</returns>
    public int ResetHealth(int index)
    {
        // Fills health to max directly, skipping SetHealth and so not invoking onUpdateHelath.
        int maxHP = GetMaxHealth(index);

        GetRoleProfile(index).health = maxHP;

        return maxHP;
    }

    /// <summary>
    /// 获取角色基本生命值
    /// </summary>
    public int GetHealthInDB()
    {
        return GetRoleProfileInDB().health;
    }

    /// <summary>
    /// 获取角色基本生命值
    /// </summary>
    /// <param name="index">角色索引</param>
    public int GetHealthInDB(int index)
    {
        return GetRoleProfileInDB(index).health;
    }

    /// <summary>
    /// 获取角色生命值上限
    /// </summary>
    public int GetMaxHealth()
    {
        return GetMaxHealth(profile.currentRole);
    }

    /// <summary>
    /// 获取角色生命值上限
    /// </summary>
    /// <param name="index">角色索引</param>
    /// <returns>生命值上限</returns>
    public int GetMaxHealth(int index)
    {
        // Base health for the role's level plus the head bonus from
        // EquipmentManager.CalculateHealth at level val + 1; head is the only slot that adds
        // health, so a base of 100 and a bonus of 15 give 115.
        RoleProfile roleProfile = GetRoleProfile(index);
        RoleProfile roleProfileInDB = GetRoleProfileInDB(index);

        int maxHealth = roleProfileInDB.health;

        StringPairInt spi = roleProfile.head;
        if (!StringPairInt.IsNullOrEmpty(spi))
        {
            Equipment equip = equipMgr.GetEquipment(spi.key);
            if (equip != null)
            {
                EquipmentProfile equipProfile = equip.profile;
                maxHealth += EquipmentManager.CalculateHealth(spi.val + 1, equipProfile.health);
            }
            else Debug.LogWarning(233);
        }

        return maxHealth;
    }
    #endregion

    /// <summary>
    /// The order is required: replaceData is set true, VersionCheck may clear it, and the profile,
    /// item and preference loaders then read it to choose between saved files and defaults.
    /// </summary>
    private void Awake()
    {
        Register();

        System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

        replaceData = true;

        roleMgr.Hash();

        Debug.Log("Start VerChk");

        VersionCheck();

        Debug.Log("Start Load UserProfile");

        LoadUserProfileInRT();

        Debug.Log("Start Load Items");

        LoadItemOwnData();

        Debug.Log("Start Load UserPrefs");

        LoadUserPrefs();

        Debug.Log("Start Load Missions");

        missionMgr.LoadData();

        loadedDatas = true;

        roleMgr = null;
    }

    /// <summary>
    /// With replaceData set, the in-memory prefs are written over the file. Otherwise the file is
    /// read into userPrefs, and a failed read also rewrites the file from memory.
    /// </summary>
    private void LoadUserPrefs()
    {
        string path = Aho.GetPlatformPath(this) + "Save/Preferences/user.unity3d";

        UserPrefsData upd = null;

        if (replaceData)
        {
            SaveOrLoad.Save(path, userPrefs.GetData("user"));
        }
        else
        {
            if (SaveOrLoad.Load<UserPrefsData>(path, false, ref upd))
            {
                userPrefs.HashData(upd);
            }
            else
            {
                SaveOrLoad.Save(path, userPrefs.GetData("user"));
            }
        }
    }

    /// <summary>
    /// Loads the saved profile. When data is replaced or that save cannot be read, it loads the
    /// "profile" default through SaveOrLoad.Load with its second argument true and saves that
    /// default to the user path.
    /// </summary>
    private void LoadUserProfileInRT()
    {
        UserProfile p = null;

        string path = Aho.GetPlatformPath(this) + "Save/User/profile.unity3d";

        EventDelegate.Callback loadDefaultProfile = () =>
        {
            if (SaveOrLoad.Load<UserProfile>("profile", true, ref p))
            {
                profile = p;
                SaveOrLoad.Save(path, profile);
            }
            else
            {
                // With no default either, profile keeps its previous value, loadProfileError
                // blocks later saving and an error is shown.
                loadProfileError = true;
                UILog.Show("Datas was tampered !\nPlease select erase data to recovery !\nIf you festival be unable to erase data,\nPlease delete from phone !", LogTp.Error);
            }
        };

        if (replaceData)
        {
            loadDefaultProfile();
        }
        else
        {
            if (SaveOrLoad.Load<UserProfile>(path, false, ref p))
            {
                profile = p;
            }
            else
            {
                loadDefaultProfile();
            }
        }

        #region 作弊修复相关
        // Snapshots the hashes of gold and diamonds as loaded. CheckGlod and CheckDiamond compare
        // against these, and UpdateGlod and UpdateDiamond refresh them.
        glodMD5Hash = chkGlodMD5Hash;
        diamondMD5Hash = chkDiamondMD5Hash;
        #endregion

    }


    /// <summary>
    /// Sets replaceData false only when a saved flag is read and its ver equals versionFlag.ver.
    /// The current flag is then saved in every case, so the next start compares against this
    /// version.
    /// </summary>
    private void VersionCheck()
    {
        string path = Aho.GetPlatformPath(this) + "Save/VersionCheck/flag.unity3d";


        VersionFlag flag = null;

        replaceData = true;

        if (SaveOrLoad.Load<VersionFlag>(path, false, ref flag))
        {
            if (versionFlag.ver == flag.ver)
            {
                replaceData = false;
            }
        }


        SaveOrLoad.Save(path, versionFlag);
    }
    /// <summary>
    /// New data and unreadable saves both start with one entry of five Def.ChongShengShiZiJia,
    /// which is saved at once.
    /// </summary>
    private void LoadItemOwnData()
    {
        string path = Aho.GetPlatformPath(this) + "Save/Items/own.unity3d";


        if (replaceData)
        {
            itemOwn = new List<ItemData>();

            ItemData itemData = new ItemData();
            itemData.hashId = Def.ChongShengShiZiJia;
            itemData.amount = 5;
            itemOwn.Add(itemData);

            SaveOrLoad.Save(path, itemOwn);
        }
        else
        {
            List<ItemData> itemDataList = null;

            if (SaveOrLoad.Load<List<ItemData>>(path, false, ref itemDataList))
            {
                itemOwn = itemDataList;
            }
            else
            {
                itemOwn = new List<ItemData>();
                ItemData itemData = new ItemData();
                itemData.hashId = Def.ChongShengShiZiJia;
                itemData.amount = 5;
                itemOwn.Add(itemData);

                SaveOrLoad.Save(path, itemOwn);
            }
        }
    }

    public void SaveItemOwnData()
    {
        // Logs whether itemOwn is null before writing it.
        Debug.Log(itemOwn == null);

        SaveOrLoad.Save(Aho.GetPlatformPath(this) + "Save/Items/own.unity3d", itemOwn);
    }

    public void SaveUserPrefsData()
    {
        SaveOrLoad.Save(Aho.GetPlatformPath(this) + "Save/Preferences/user.unity3d", userPrefs.GetData("user"));
    }

    public void SaveUserProfileData()
    {
        SaveOrLoad.Save(Aho.GetPlatformPath(this) + "Save/User/profile.unity3d", profile);
    }

    /// <summary>
    /// 应用退出时调用
    /// </summary>
    private void OnApplicationQuit()
    {
        if (loadProfileError) return;
        SaveDatas();
    }

    /// <summary>
    /// 应用暂停时调用
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (loadProfileError) return;

        // Saves only when the app goes into pause, not when it resumes.
        if (pause) SaveDatas();
    }

    /// <summary>
    /// Missions and preferences are skipped while SettingMenu.notSaveMissionsAndUserPrefs is set;
    /// items and profile are written on every call.
    /// </summary>
    public void SaveDatas()
    {
        if (!SettingMenu.notSaveMissionsAndUserPrefs)
        {
            missionMgr.SaveData();
            SaveUserPrefsData();
        }
        SaveItemOwnData();
        SaveUserProfileData();
    }
}
