/*
 * Unity asset, created from the editor's Create menu, that gathers ChatScript assets into one
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Chat/Chat Database")]
public class ChatScriptsDatabase : ScriptableObject
{
    public List<ChatScript> allChatScripts;
}
