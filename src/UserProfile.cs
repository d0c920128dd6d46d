/*
 * Serializable save record for one player, holding currency, the current role index, per-role
 * profiles, bag equipment, unlock states and role keys. ResetAllRoleLV returns every role to its
 * starting progress.
 */
using System.Collections.Generic;

/// <summary>
/// 用户资料
/// </summary>
[System.Serializable]
public class UserProfile
{
    /// <summary>
    /// 金钱
    /// </summary>
    public int glod;

    /// <summary>
    /// 钻石
    /// </summary>
    public int diamond;

    /// <summary>
    /// 当前角色
    /// </summary>
    public int currentRole;

    /// <summary>
    /// 角色属性列表
    /// </summary>
    public List<RoleProfile> roleList = new List<RoleProfile>();

    /// <summary>
    /// 在背包中的装备
    /// </summary>
    public List<StringPairInt> equipmentsInBag = new List<StringPairInt>();

    /// <summary>
    /// 已解锁的角色
    /// </summary>
    public List<int> lockingStates = new List<int>();
    /// <summary>
    /// Read with the same role index as roleList, so both lists must keep the same order and
    /// length.
    /// </summary>
    public List<string> roleKeys = new List<string>();

    /// <summary>
    /// 重设所有角色等级为1
    /// </summary>
    public void ResetAllRoleLV()
    {
        // Returns each role to level 1 with no gems, no experience and every skill at Consts.ONE;
        // health, damage, defence and equipment are left as they were.
        RoleProfile roleProfile = null;

        for (int i = 0, imax = roleList.Count; i < imax; i++)
        {
            roleProfile = roleList[i];

            roleProfile.level = 1;
            roleProfile.red = Consts.ZERO;
            roleProfile.blue = Consts.ZERO;
            roleProfile.experience = Consts.ZERO;

            for (int index = 0, max = roleProfile.skillList.Count; index < max; index++)
            {
                roleProfile.skillList[index].val = Consts.ONE;
            }
        }
    }

}
