/*
 * Asset holding a list of Enemy entries, creatable from the editor menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Enemy Database", menuName = "Forever Quest/Databases/Enemy Database", order = 2)]
public class EnemyDefaultsDatabase : ScriptableObject
{
    public List<Enemy> enemies = new List<Enemy>();
}
