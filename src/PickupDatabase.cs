/*
 * Holds the list of pickup definitions that the spawner searches by prefab type or spawn type.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Pickup Database", menuName = "Forever Quest/Databases/Pickup Database", order = 3)]
public class PickupDatabase : ScriptableObject
{
    public List<Pickup> pickups = new List<Pickup>();
}
