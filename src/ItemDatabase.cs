/*
 * ScriptableObject asset, created from the editor's Create menu, that holds a list of ItemMap
 * entries, empty by default.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Item Database", menuName = "Forever Quest/Databases/Item Database", order = 5)]
public class ItemDatabase : ScriptableObject
{
    public List<ItemMap> itemMaps = new List<ItemMap>();
}
