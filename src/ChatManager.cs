using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ChatLineDefinitions
{
    public List<ChatLine> chatLines = new List<ChatLine>();
}

/// <summary>
/// The heroes' chat: plays a chat script of a trigger, line by line, in the speech bubbles of the party,
/// and random banter while the party is in town.
/// </summary>
public class ChatManager : MonoBehaviour
{
    public static ChatManager instance;

    public ChatScriptsDatabase chatScriptsDatabase;

    List<ChatLine> chatLines = new List<ChatLine>();
    IEnumerator currentChat;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GamesparksManager.instance.GetRuntimeData<ChatLineDefinitions>("defs_chat", (data) => chatLines = data.chatLines);
    }

    public void OnArrivedTown()
    {
        StopCoroutine("RandomBanter");
        StartCoroutine("RandomBanter");
    }

    public void OnLeftTown()
    {
        StopCoroutine("RandomBanter");
    }

    IEnumerator RandomBanter()
    {
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(GlobalConfig.instance.data.randomBanterDelayMin, GlobalConfig.instance.data.randomBanterDelayMax));

            if (currentChat == null)
            {
                TriggerChatSpecificCategory(ChatScript.TriggerType.RANDOM_AT_TOWN, 0);
            }
        }
    }

    /// <summary>
    /// Plays, after delay seconds, one of the scripts of that trigger that the party can speak
    /// (a script that alternates characters needs two of them). It replaces the chat playing now.
    /// </summary>
    public void TriggerChatSpecificCategory(ChatScript.TriggerType triggerType, float delay)
    {
        int speakers = GetSpeakers().Count;
        List<ChatScript> scripts = chatScriptsDatabase.allChatScripts.FindAll(x => x.triggers.Contains(triggerType) && speakers > (x.alternateCharacters ? 1 : 0));
        if (scripts.Count == 0)
        {
            return;
        }

        StopChat();
        currentChat = PlayScript(scripts.RandomItem(), delay);
        StartCoroutine(currentChat);
    }

    IEnumerator PlayScript(ChatScript script, float delay)
    {
        yield return new WaitForSeconds(delay);

        int speaker = -1;
        foreach (string shortCode in script.chatLines)
        {
            // The party may have changed (respawned, died) since the last line
            List<AnimatedCharacter> party = GetSpeakers();
            if (party.Count == 0)
            {
                break;
            }

            speaker = speaker < 0 ? UnityEngine.Random.Range(0, party.Count) : (speaker + (script.alternateCharacters ? 1 : 0)) % party.Count;

            ChatLine line = chatLines.Find(x => x.shortCode == shortCode);
            if (line == null)
            {
                Debug.LogWarning("Chat line not found: " + shortCode);
                continue;
            }

            AnimatedCharacter character = party[speaker];
            string characterCode = character.snapshot.character.shortCode;
            string text = line.characterSpecificDialogue != null && line.characterSpecificDialogue.ContainsKey(characterCode) ? line.characterSpecificDialogue[characterCode] : line.defaultDialogue;

            character.characterHudui.ShowSpeech(text, line.displayDuration);
            yield return new WaitForSeconds(line.displayDuration);
        }

        currentChat = null;
    }

    public void StopChat()
    {
        if (currentChat == null)
        {
            return;
        }

        StopCoroutine(currentChat);
        currentChat = null;

        foreach (AnimatedCharacter character in GetSpeakers())
        {
            character.characterHudui.HideSpeechBubble();
        }
    }

    // The party's heroes that are standing (dead heroes are hidden)
    List<AnimatedCharacter> GetSpeakers()
    {
        if (PartyController.instance == null)
        {
            return new List<AnimatedCharacter>();
        }
        return PartyController.instance.GetActiveParty().FindAll(x => x.gameObject.activeInHierarchy);
    }
}
