/*
 * Data record for one hero: stats, costs, revive settings and potion slots. The NonSerialized
 * fields hold runtime references that serialization skips.
 */
using UnityEngine;
using System;

public class Character
{
    public string shortCode;
    public string spriteKey;
    public string displayName;
    public int cost;
    public string passive;
    public string passiveDesc;

    public string description;
    public int hitpoints;
    public int attack;
    public int skill;
    public int luck;

    public int reviveTime;
    public int reviveCost;
    public bool hidden;

    [NonSerialized]
    public AnimationCurve miningRate;

    [NonSerialized]
    public AnimationCurve potionRequirements;

    [NonSerialized]
    public CharacterSpriteInfo spriteInfo;

    [NonSerialized]
    public PassiveAbilityModule passiveAbilityModule;

    [NonSerialized]
    public bool usesCustomUpgradeCurve;

    [NonSerialized]
    public bool usesCustomPotionRequirements;

    public bool startCharacter; // this doesn't have to exist, can just check to see if they have their unlock cost set to 0

    public Item.EquipmentSlot potionSlot0 = Item.EquipmentSlot.RED;
    public Item.EquipmentSlot potionSlot1 = Item.EquipmentSlot.YELLOW;
    public Item.EquipmentSlot potionSlot2 = Item.EquipmentSlot.BLUE;

    public Item.EquipmentSlot GetSlot(int index)
    {
        // Indices 0 to 2 map to the three potion slots. Any other index returns NONE.
        switch (index)
        {
            case 0: return potionSlot0;
            case 1: return potionSlot1;
            case 2: return potionSlot2;
        }
        return Item.EquipmentSlot.NONE;
    }

    public TimeSpan CharacterReviveDefault()
    {
        // reviveTime is read as seconds, so 90 gives 1 minute 30 seconds.
        return new TimeSpan(0, 0, 0, reviveTime);
    }
    
}
