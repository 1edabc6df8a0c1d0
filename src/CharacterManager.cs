using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hero's own curves, where it does not use the game's (ConfigData).
/// </summary>
[Serializable]
public class HeroCurves
{
    public string shortCode;
    public AnimationCurve upgradeCost;
    public AnimationCurve potionRequirements;
    public AnimationCurve miningRate;
}

[Serializable]
public class HeroDefinitions
{
    public List<Character> characters = new List<Character>();
    public List<HeroCurves> curves = new List<HeroCurves>();
}

/// <summary>
/// The heroes (definitions from the server, sprites and passives from the defaults database) and the player's hold on them:
/// locked or not, where they are (party, roster, mine, alchemy lab), alive or not, and the party slots and level cap.
/// </summary>
public class CharacterManager : MonoBehaviour, IGamesparksRuntimeDataFetcher
{
    public static CharacterManager instance;

    public CharacterDefaultsDatabase characterDefaults;

    HeroDefinitions definitions = new HeroDefinitions();
    CharacterSaveData save = new CharacterSaveData(0, 0, new List<CharacterData>());

    public bool IsMetaDataInitialised { get; private set; }
    public bool IsRuntimeDataInitialised { get; private set; }

    public int PartySlotsUnlocked
    {
        get { return save.partySlotsUnlocked; }
        set { save.partySlotsUnlocked = value; Save(); }
    }

    public int MaxLevel
    {
        get { return save.maxLevel; }
        set { save.maxLevel = value; Save(); }
    }

    void Awake()
    {
        instance = this;
        GamesparksManager.instance.GetRuntimeData<HeroDefinitions>("defs_heroes", OnDefinitionsReceived);
    }

    void OnDefinitionsReceived(HeroDefinitions defs)
    {
        ConfigData config = GlobalConfig.instance.data;
        definitions = defs;
        foreach (Character c in defs.characters)
        {
            c.spriteInfo = characterDefaults.characterSprites.Find(x => x.key == c.spriteKey);
            c.passiveAbilityModule = characterDefaults.passives.Find(x => x.key == c.passive);

            HeroCurves own = GetCurves(c.shortCode);
            c.potionRequirements = own.potionRequirements ?? config.potionRequirements;
            c.miningRate = own.miningRate ?? config.miningGoldGenerationCurve;
        }
        IsMetaDataInitialised = true;
        InitialiseRuntimeData();
    }

    public void InitialiseRuntimeData()
    {
        GamesparksManager.instance.GetRuntimeData<CharacterSaveData>("characters", OnSaveReceived);
    }

    void OnSaveReceived(CharacterSaveData data)
    {
        ConfigData config = GlobalConfig.instance.data;
        bool newPlayer = data.states == null;
        save = newPlayer ? new CharacterSaveData(config.unlockedPartySlots, config.startingHeroLevelCap, new List<CharacterData>()) : data;

        // Heroes the player has not met yet (all of them for a new player): free ones wait in the roster, the start heroes fill the party
        foreach (Character c in definitions.characters)
        {
            if (GetData(c.shortCode) != null) continue;

            var state = new CharacterData { shortCode = c.shortCode, isAlive = true, partyPosition = -1, state = c.cost > 0 ? CharacterState.LOCKED : CharacterState.IDLE };
            int partySize = GetCharacters(CharacterState.IN_PARTY).Count;
            if (newPlayer && c.startCharacter && partySize < save.partySlotsUnlocked)
            {
                state.state = CharacterState.IN_PARTY;
                state.partyPosition = partySize;
            }
            save.states.Add(state);
        }

        IsRuntimeDataInitialised = true;
        Save();
    }

    void Save()
    {
        GamesparksManager.instance.SetRuntimeData("characters", save);
    }

    CharacterData GetData(string shortCode)
    {
        return save.states.Find(x => x.shortCode == shortCode);
    }

    HeroCurves GetCurves(string shortCode)
    {
        return definitions.curves.Find(x => x.shortCode == shortCode) ?? new HeroCurves();
    }

    /// <summary>
    /// The highest level a hero can reach once every castle level has raised the cap.
    /// </summary>
    public static int MaxPossibleLevel()
    {
        return GlobalConfig.instance.data.startingHeroLevelCap + BuildingManager.instance.GetTotalValue(BuildingBehaviour.BehaviourType.RAISE_HERO_LEVEL_CAP);
    }

    public AnimationCurve GetUpgradeCurve(string shortCode)
    {
        return GetCurves(shortCode).upgradeCost ?? GlobalConfig.instance.data.upgradeCost;
    }

    public Character GetCharacter(string shortCode)
    {
        return definitions.characters.Find(x => x.shortCode == shortCode);
    }

    /// <summary>
    /// Every hero the player can see: a hidden hero shows only once it is unlocked.
    /// </summary>
    public List<Character> GetAllCharacters()
    {
        return definitions.characters.FindAll(x => !x.hidden || GetCharacterState(x.shortCode) != CharacterState.LOCKED);
    }

    public List<Character> GetCharacters(params CharacterState[] states)
    {
        return GetAllCharacters().FindAll(x => Array.IndexOf(states, GetCharacterState(x.shortCode)) >= 0);
    }

    public CharacterState GetCharacterState(string shortCode)
    {
        CharacterData data = GetData(shortCode);
        return data == null ? CharacterState.LOCKED : data.state;
    }

    /// <summary>
    /// Sets a hero free (IDLE) or to work (MINING, MAKING_POTIONS). A hero in the party is free already and stays in it.
    /// </summary>
    public void ChangeCharacterState(string shortCode, CharacterState state)
    {
        CharacterData data = GetData(shortCode);
        if (data == null || (data.state == CharacterState.IN_PARTY && state == CharacterState.IDLE)) return;

        data.state = state;
        if (state != CharacterState.IN_PARTY)
        {
            data.partyPosition = -1;
        }
        Save();
    }

    /// <summary>
    /// Puts the hero in the party at that position (an empty code clears it); the hero who was there goes back to the roster.
    /// The mine and the lab let go of a hero of theirs that is no longer working there.
    /// </summary>
    public void SetPartyMember(int position, string shortCode)
    {
        CharacterData current = save.states.Find(x => x.state == CharacterState.IN_PARTY && x.partyPosition == position);
        if (current != null)
        {
            current.state = CharacterState.IDLE;
            current.partyPosition = -1;
        }

        CharacterData member = GetData(shortCode);
        if (member != null)
        {
            member.state = CharacterState.IN_PARTY;
            member.partyPosition = position;
        }
        Save();
    }

    public int GetPartyPosition(string shortCode)
    {
        CharacterData data = GetData(shortCode);
        return data == null ? -1 : data.partyPosition;
    }

    public bool GetIsAlive(string shortCode)
    {
        CharacterData data = GetData(shortCode);
        return data != null && data.isAlive;
    }

    public void SetIsAlive(string shortCode, bool isAlive)
    {
        CharacterData data = GetData(shortCode);
        if (data == null) return;

        if (data.isAlive && !isAlive)
        {
            data.lastDeath = DateTime.UtcNow;
        }
        data.isAlive = isAlive;
        Save();
    }

    /// <summary>
    /// Seconds until the hero's revive is free: its revive time counted from its death.
    /// </summary>
    public double GetReviveTimeRemaining(Character character)
    {
        CharacterData data = GetData(character.shortCode);
        if (data == null || data.isAlive) return 0;

        return Math.Max(0, (data.lastDeath + character.CharacterReviveDefault() - DateTime.UtcNow).TotalSeconds);
    }

    public int GetNumberOfDeadCharacters()
    {
        return GetCharacters(CharacterState.IN_PARTY).FindAll(x => !GetIsAlive(x.shortCode)).Count;
    }

    public bool CheckAnyCharacterDead()
    {
        return save.states.Exists(x => !x.isAlive);
    }

    public bool CheckAnyCharacterInPartyDead()
    {
        return GetNumberOfDeadCharacters() > 0;
    }

    /// <summary>
    /// Unlocks the hero for its cost in gold; the callback says whether it was bought.
    /// </summary>
    public void UnlockCharacter(string shortCode, Action<bool> callback)
    {
        Character character = GetCharacter(shortCode);
        bool success = character != null && GetCharacterState(shortCode) == CharacterState.LOCKED
            && CurrencyManager.instance.SpendCurrency(Currency.GOLD, character.cost);
        if (success)
        {
            GetData(shortCode).state = CharacterState.IDLE;
            Save();
        }
        callback(success);
    }

    /// <summary>
    /// Whether the hero wants the player's attention: affordable to unlock, free to revive, or ready to level up or take a potion.
    /// </summary>
    public bool IsNoteworthy(string shortCode)
    {
        Character character = GetCharacter(shortCode);
        if (character == null) return false;

        if (GetCharacterState(shortCode) == CharacterState.LOCKED)
        {
            return CurrencyManager.instance.GetCurrency(Currency.GOLD) >= character.cost;
        }
        if (!GetIsAlive(shortCode))
        {
            return GetReviveTimeRemaining(character) <= 0;
        }
        return UpgradeManager.instance.IsNoteworthy(shortCode);
    }
}
