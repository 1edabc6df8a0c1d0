/*
 * Unity asset type that stores chat line strings, the trigger kinds listed for them and an
 * alternateCharacters flag, plus ChatLine, a plain class holding one line's short code, default
 * text, display duration and per-character text.
 */
using System.Collections.Generic;
using Utils;
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Chat/Chat Script")]
public class ChatScript : ScriptableObject
{
    public List<string> chatLines;
    public List<TriggerType> triggers;
    public bool alternateCharacters;
    
    public enum TriggerType
    {
        RANDOM_AT_TOWN,
        RUN_START,
        RUN_END,
        RETURN_TOWN_SUCCESS,
        RETURN_TOWN_FAILURE,
        ONBOARDING,
        SCORE_PASSED
        }
}

public class ChatLine
{
    public string shortCode;
    public string defaultDialogue;
    public int displayDuration;
    public StringStringDictionary characterSpecificDialogue;
}
