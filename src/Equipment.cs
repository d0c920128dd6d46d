using UnityEngine;

[System.Serializable]
public class EquipmentProfile
{
    /// <summary>
    /// 装备类型
    /// </summary>
    public EquipmentType equipmentType;
    /// <summary>
    /// 资源类型
    /// </summary>
    public RateType rateType;

    /// <summary>
    /// 英文名英文首单词大写
    /// </summary>
    public string equipmentName = string.Empty;
    /// <summary>
    /// 中文名
    /// </summary>
    public string equipmentNameCn = string.Empty;
    /// <summary>
    /// 处声
    /// </summary>
    public string description = string.Empty;
    /// <summary>
    /// 装备等级
    /// </summary>
    public int level = 1;
    /// <summary>
    /// Base values for the level formulas. At the default level 1, these yield 0.
    /// </summary>
    public int buy;
    public int health;
    public int damage;
    public int defence;
}

public class Equipment : MonoBehaviour 
{
    /// <summary>
    /// 装备图集
    /// </summary>
    [HideInInspector]
    public UIAtlas atlas;
    /// <summary>
    /// 图集中的装备图标名
    /// </summary>
    [HideInInspector]
    public string icon = string.Empty;
    public EquipmentProfile profile = new EquipmentProfile();
}
