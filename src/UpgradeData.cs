/*
 * Serializable record pairing an upgrade level with upgrade and equipped-potion dictionaries.
 */
using UnityEngine;

[System.Serializable]
public class UpgradeData
{
    public string shortCode;
    public int upgradeLevel;
    public Utils.StringIntDictionary upgrades;
    public Utils.IntStringDictionary potionsEquipped;
}
