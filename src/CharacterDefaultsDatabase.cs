/*
 * Editor-created asset holding the lists of character sprite info and passive ability modules.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName ="Character Database", menuName ="Forever Quest/Databases/Character Database", order = 1)]
public class CharacterDefaultsDatabase : ScriptableObject
{  
    public List<CharacterSpriteInfo> characterSprites = new List<CharacterSpriteInfo>();
    public List<PassiveAbilityModule> passives = new List<PassiveAbilityModule>();

}
