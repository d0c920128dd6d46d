/*
 * Serializable record pairing an item's hashId with a held amount.
 */
using System;

[System.Serializable]
public class ItemData
{
    public int hashId;
    public int amount;

    public ItemData()
    {

    }

}
