/*
 * Asset holding the list of crafting blueprints, created from the Unity asset menu.
 */
using UnityEngine;
using System.Collections.Generic;
using Utils;

[CreateAssetMenu(fileName = "Crafting Database", menuName = "Forever Quest/Databases/Crafting")]
public class CraftingDatabase : ScriptableObject {

    public List<CraftingBlueprint> blueprints;

}
