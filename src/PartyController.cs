/*
 * Spawns the party's characters as Unity objects, keeps them in leader-first order, and moves them
 * every frame so that followers copy the leader's vertical path. A fixed array keeps the spawn
 * order, and a linked list holds the current rotation. Switch rotates the list, and
 * SetupCharacters then reapplies layers, follow targets, HUD state and passive hooks from it. Init
 * must run before SpawnCharacters, because spawning and Update use the default position and
 * position history it creates. Update does nothing until spawning sets the initialised flag.
 * Attack and jump input go to whichever character heads the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Rendering;

public class PartyController : MonoBehaviour
{
    public static PartyController instance;

    /// <summary>
    /// Leader positions, recorded whenever the leader's Y changes; followers look up their height
    /// here by X.
    /// </summary>
    private List<Vector2> positionHistory;
    private float lastYPos;
    private Vector2 defaultPosition;

    public GameObject characterPrefab;
    /// <summary>
    /// The head of this list is the active leader, and Switch rotates it. animatedCharacters below
    /// keeps spawn order and is what GetActiveParty, passives and position lookups read.
    /// </summary>
    LinkedList<AnimatedCharacter> characterList = new LinkedList<AnimatedCharacter>();
    AnimatedCharacter[] animatedCharacters;
    bool initialised = false;

    public CameraController controller;
    /// <summary>
    /// Throws if the list is empty, because First is then null.
    /// </summary>
    public AnimatedCharacter ActiveCharacter
    {
        get
        {
            return characterList.First.Value;
        }
    }
    public bool damageTakenOnRun
    {
        get;
        private set;
    }

    /// <summary>
    /// Each call adds another subscription to the attack and jump input events.
    /// </summary>
    public void Init() 
    {
        defaultPosition = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
        positionHistory = new List<Vector2>();
        instance = this;
        SessionManager.instance.playerInputManager.OnAttackDown += Attack;
        SessionManager.instance.playerInputManager.OnJumpDown += Jump;
    }

    /// <summary>
    /// Does nothing before the first spawn. Otherwise it destroys every existing character, then
    /// rebuilds both collections and spawns again from the current party.
    /// </summary>
    public void RespawnCharacters()
    {
        if(!initialised)
        { return; }

        for (int i = animatedCharacters.Length - 1; i >= 0; i--)
        {
            if(animatedCharacters[i] != null)
                animatedCharacters[i].DestroyCharacter();
        }
        animatedCharacters = new AnimatedCharacter[3];
        characterList = new LinkedList<AnimatedCharacter>();
        SpawnCharacters();
    }

    public void SpawnCharacters()
    {
        var characters = CharacterManager.instance.GetCharacters(CharacterState.IN_PARTY);
        animatedCharacters = new AnimatedCharacter[characters.Count];
        int i = 0;
        // Characters are placed in ascending party position, so array index and list order both
        // follow that ranking.
        foreach (var character in characters.OrderBy(x => CharacterManager.instance.GetPartyPosition(x.shortCode)))
        {
            GameObject newChar = Instantiate(characterPrefab, defaultPosition, Quaternion.identity, transform);
            var animatedCharacter = newChar.GetComponent<AnimatedCharacter>();
            animatedCharacter.Setup(character);
            animatedCharacter.party = this;

            characterList.AddLast(animatedCharacter);
            animatedCharacters[i] = animatedCharacter;
            i++;
        }

        // Every character spawned at defaultPosition; it now becomes the leader's position
        // adjusted by CopyWithY to the session start height. This throws if the party is empty.
        defaultPosition = characterList.First().transform.position.CopyWithY(SessionManager.instance.playerStartHeight);
        SetupCharacters();

        initialised = true;
    }

    /// <summary>
    /// Walks the list from the head. Index 0 gets the ActiveCharacter layer and no follow target,
    /// and each later node follows the Rigidbody2D of the node ahead and takes its index as
    /// partyPosition. For example, a list B,C,A gives B position 0, C following B, and A following
    /// C.
    /// </summary>
    void SetupCharacters()
    {
        var listNode = characterList.First;
        for (int i = 0; i < characterList.Count; i++)
        {
            listNode.Value.gameObject.SetLayerRecursively(i == 0 ? "ActiveCharacter" : "Character");
            listNode.Value.partyPosition = i;
            listNode.Value.following = i == 0 ? null : listNode.Previous.Value.GetComponent<Rigidbody2D>();
            listNode = listNode.Next;
        }

        var activeCharacter = characterList.First();

        foreach (var character in characterList)
        {
            // Only the leader has its special attack status turned on.
            character.characterHudui.SetSpecialAttackStatus(activeCharacter == character);
            character.UpdateDeadBodyPosition();
        }

        // Passives of living characters are told the leader changed, highest executionPriority
        // first.
        instance.GetPartyPassives().ForEach(x => x.OnLeaderChange());
    }

    public void Switch()
    {
        // Rotation only happens if some array entry is not dead; otherwise the loop below could
        // never end.
        bool canSwap = false;
        foreach (var a in GetActiveParty())
        {
            if (a.currentHealthState != HealthState.DEAD)
            {
                canSwap = true;
            }
        }

        if (canSwap)
        {
            bool done = false;
            //need to loop until a character is healthy
            while (!done)
            {
                AnimatedCharacter currentActive = characterList.First.Value;

                Vector3 activeCachedPosition = characterList.First().gameObject.transform.position;
                characterList.RemoveFirst();
                characterList.AddLast(currentActive);

                characterList.First.Value.maxSpeed = characterList.Last.Value.maxSpeed;
                characterList.First().gameObject.transform.position = activeCachedPosition;
                if (characterList.First().currentHealthState != HealthState.DEAD)
                {
                    done = true;
                }
            }

            SetupCharacters();
        }
    }

    /// <summary>
    /// Restores spawn order from the array, undoing any Switch rotation.
    /// </summary>
    public void ResetPartyPositions()
    {
        characterList = new LinkedList<AnimatedCharacter>();
        foreach (var animatedCharacter in animatedCharacters)
        {
            characterList.AddLast(animatedCharacter);
        }
        SetupCharacters();
    }

    /// <summary>
    /// Fires ultra attacks from the leader backwards through up to level characters, stopping early
    /// at the end of the list; a level of 0 or less does nothing.
    /// </summary>
    public void UltraAttack(int level)
    {
        var characterNode = characterList.First;
        for (int i = 0; i < level; i++)
        {
            if (characterNode != null && characterNode.Value != null)
            {
                characterNode.Value.DoUltraAttack();
                characterNode = characterNode.Next;
            }
            else
                break;
        }
    }

    void Attack()
    {
        ActiveCharacter.Attack();
    }

    void Jump()
    {
        ActiveCharacter.Jump();
    }

    public void Run()
    {
        ToggleHealthUI(true);
        foreach (var animatedCharacter in GetActiveParty())
        {
            animatedCharacter.Run();
        }
    }

    public void Idle()
    {
        ToggleHealthUI(false);
        foreach (var animatedCharacter in GetActiveParty())
        {
            animatedCharacter.Idle();
        }
    }

    public void Reset()
    {
        // Only the leader is moved directly, before each character runs its own Reset.
        characterList.First().transform.position = defaultPosition;
        foreach (var animatedCharacter in GetActiveParty())
        {
            animatedCharacter.Reset();
        }
    }

    /// <summary>
    /// Revives every party member and marks it alive in CharacterManager by short code, so both
    /// records agree.
    /// </summary>
    public void ReviveCharacters()
    {
        foreach (var animatedCharacter in GetActiveParty())
        {
            animatedCharacter.Revive();
            CharacterManager.instance.SetIsAlive(animatedCharacter.snapshot.character.shortCode, true);
        }
    }

    public void ReviveCharacter(Character character)
    {
        foreach (var animatedCharacter in GetActiveParty())
        {
            // Compares with == against each snapshot's character, so any matching entries are
            // revived.
            if(animatedCharacter.snapshot.character == character)
            {
                animatedCharacter.Revive();
                CharacterManager.instance.SetIsAlive(animatedCharacter.snapshot.character.shortCode, true);
            }
        }
    }

    public void ToggleDamageTaken(bool damageTaken)
    {
        damageTakenOnRun = damageTaken;
    }
    
    /// <summary>
    /// Returns a new list of the non-null array entries in spawn order, or an empty list before
    /// spawning.
    /// </summary>
    public List<AnimatedCharacter> GetActiveParty()
    {
        if (animatedCharacters == null)
        { return new List<AnimatedCharacter>(); }
        else
        {
            return animatedCharacters.ToList().FindAll(x => x != null);
        }
    }

    public void ToggleHealthUI(bool enabled)
    {
        foreach (var animatedCharacter in GetActiveParty())
        {
            // Only the current leader's bar can show, and only when enabled is true; every other
            // bar is hidden.
            animatedCharacter.healthBar.gameObject.SetActive(animatedCharacter == ActiveCharacter && enabled);
        }
    }

    void Update()
    {
        if (!initialised)
        { return; }

        // While the player can move, defaultPosition tracks the leader, so Reset returns it to its
        // last controlled position.
        if (SessionManager.instance.playerInputManager.movementEnabled)
        {
            defaultPosition = new Vector2(ActiveCharacter.transform.position.x, ActiveCharacter.transform.position.y);
        }

        Transform t = characterList.First().transform;
        // A point is added only when the leader's height changes, so flat running records nothing.
        if (t.position.y != lastYPos)
        {
            Vector2 newPos = new Vector2(t.position.x, t.position.y);
            positionHistory.Add(newPos);
            lastYPos = t.position.y;
        }

        AnimatedCharacter first = characterList.First();
        float smallestX = first.transform.position.x;
        foreach (var character in characterList)
        {
            float yPos = 0;

           var xPos = character.transform.position.x;
            if(xPos < smallestX)
            {
                smallestX = xPos;
            }
                      
            // The last history entry in list order with X at or below this character's X supplies
            // its height. For example, history (0,1),(4,3),(9,2) with xPos 6 gives y 3.
            bool found = false;
            foreach (var p in positionHistory)
            {
                if (p.x <= xPos)
                {
                    yPos = p.y;
                    found = true;
                }
            }
            // Z is set to 0 here. Without a matching entry, the character sits at the start
            // height.
            if (found)
                character.transform.position = new Vector3(xPos, yPos);
            else
                character.transform.position = new Vector3(xPos, SessionManager.instance.playerStartHeight);
        }
        // Drops history more than 5 units behind the rearmost character, keeping every entry a
        // follower can still reach.
        positionHistory.RemoveAll(x => x.x < smallestX - 5.0f);
    }

    public List<PassiveAbilityModule> GetPartyPassives(bool isAlive = true)
    {
        // Returns an empty list before spawning. Both other branches skip null characters and null
        // passives and sort by descending executionPriority; only the isAlive branch leaves out
        // dead characters.
        if (animatedCharacters == null)
        {
            return new List<PassiveAbilityModule>();
        }
        else if (isAlive)
        {
            return animatedCharacters
                .Where(x => x != null && x.currentHealthState != HealthState.DEAD)
                .Select(x => x.GetPassive()).Where(y => y != null).OrderByDescending(y => y.executionPriority).ToList();
        }
        else
        {
            var passives = new List<PassiveAbilityModule>();
            foreach (var character in animatedCharacters)
            {
                if (character != null)
                {
                    var passive = character.GetPassive();
                    if (passive != null)
                    {
                        passives.Add(passive);
                    }
                }
            }
            passives = passives.OrderByDescending(y => y.executionPriority).ToList();
            return passives;
        }
    }

    public AnimatedCharacter GetCharacterAtPosition(int pos)
    {
        // Indexes spawn order, not the current rotation, with no bounds check.
        return animatedCharacters[pos];
    }

    public AnimatedCharacter GetRearAliveCharacter()
    {
        // Starts from the last slot and is overwritten by each character CharacterManager reports
        // alive, so the highest-index alive one wins. If none is alive, the last slot is returned.
        // This uses CharacterManager's alive flag, not currentHealthState.
        AnimatedCharacter rearCharacter = animatedCharacters[animatedCharacters.Length - 1];

        for (int i = 0; i < animatedCharacters.Length; i++)
        {
            bool isAlive = CharacterManager.instance.GetIsAlive(animatedCharacters[i].snapshot.character.shortCode);
            if (isAlive)
            {
                rearCharacter = animatedCharacters[i];
            }
        }

        return rearCharacter;
    }

    public void SetInBuilding(bool inBuilding)
    {
        UnityEngine.SortingLayer[] layers = SortingLayer.layers;
        // First throws if no sorting layer has the wanted name.
        var sortingLayer = layers.First(x => x.name == (inBuilding ? "Default" : "Character"));

        SortingGroup sortingGroup = GetComponent<SortingGroup>();
        sortingGroup.sortingLayerID = sortingLayer.id;
        sortingGroup.sortingOrder = inBuilding ? 1 : 0;
    }

    /// <summary>
    /// Adjust the party Y position slightly to stop them overlapping with the highest platform
    /// </summary>
    public void BufferPartyPosition()
    {
        // Raises each character by 2 units and keeps its Z.
        GetActiveParty().ForEach(x => x.transform.position = new Vector3(x.transform.position.x, x.transform.position.y + 2, x.transform.position.z));
    }
}
