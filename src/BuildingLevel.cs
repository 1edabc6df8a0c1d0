/*
 * Serializable data for one building level: its text, unlock cost and behaviours.
 */
using System;

[Serializable]
public class BuildingLevel
{
    public string shortCode;
    public string description;
    public string shortDescription;
    public int level;
    public int unlockCost;
    public BuildingBehaviour[] behaviours;
}
