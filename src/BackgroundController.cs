/*
 * Scrolls a fixed set of background sprite slots at a speed scaled by the active character's
 * forward speed. Slots that drift 1.5 screen-widths left of the camera are moved to the right,
 * just after the slot before them, and given a new sprite. Init must run before Setup or
 * StartTransitionEnvironment, because it builds the renderer and position arrays they index. A
 * small stage machine decides which sprite each recycled slot gets, so a transition sprite appears
 * exactly once between the town look and the run look.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundController : MonoBehaviour
{
	/// <summary>
	/// Stage applied at the next slot wrap. NEXT_BG_TRANSITION places the transition sprite and
	/// advances to CHANGE_FIRST, then CHANGE_SECOND, then NONE; the last three all apply the plain
	/// sprite.
	/// </summary>
	public enum TransitionStage
	{
		NONE,
		NEXT_BG_TRANSITION,
		NEXT_BG_CHANGE_FIRST,
		NEXT_BG_CHANGE_SECOND
	}

	[Header("Scene objects")]
	public GameObject[] backgroundCloseSlots;

	Sprite defaultSprite;
	Sprite sprite;
	List<Sprite> transitionFarSprites;

	float paralaxSpeed;
	float defaultParalaxSpeed;

	/// <summary>
	/// Scene positions captured in Init, restored by Reset.
	/// </summary>
	Vector2[] backroundSlotDefaultPositions;
	SpriteRenderer[] backgroundRenderers;
	Transform mainCameraPos;
	SessionManager gameSceneManager;
	TransitionStage transitionStage;
	SessionManager.Environment previousEnvironment;
	float cameraWidth;
	bool initialised = false;
	Sprite transitionToDefaultSprite;
	Sprite transitionFromDefaultSprite;
	bool isDefault;

	/// <summary>
	/// Camera width is derived from the orthographic height and the screen aspect ratio, e.g. size
	/// 5 at 1920x1080 gives 10 * 1920 / 1080 ≈ 17.8 units.
	/// </summary>
	public void Init(SessionManager gameSceneManager)
	{
		this.gameSceneManager = gameSceneManager;
		mainCameraPos = Camera.main.transform;
		var height = Camera.main.orthographicSize * 2f;
		cameraWidth = height * Screen.width / Screen.height;
		backgroundRenderers = new SpriteRenderer[backgroundCloseSlots.Length];
		backroundSlotDefaultPositions = new Vector2[backgroundCloseSlots.Length];
		for (int i = 0; i < backgroundCloseSlots.Length; i++)
		{
			backgroundRenderers[i] = backgroundCloseSlots[i].GetComponent<SpriteRenderer>();
			backroundSlotDefaultPositions[i] = backgroundCloseSlots[i].transform.position;
		}
		initialised = true;
		transitionStage = TransitionStage.NEXT_BG_TRANSITION;
	}

	public void Setup(
		Sprite toDefaultSprite,
		Sprite fromDefaultSprite,
		Sprite sprite,
		Sprite defaultSprite,
		float paralaxSpeed,
		float defaultParalaxSpeed
	)
	{
		transitionToDefaultSprite = toDefaultSprite;
		transitionFromDefaultSprite = fromDefaultSprite;
		this.defaultSprite = defaultSprite;
		this.sprite = sprite;
		this.paralaxSpeed = paralaxSpeed;

		// Starts in the town look; StartTransitionEnvironment(false) below clears this again when
		// the run sprite differs.
		isDefault = true;

		if (defaultSprite != sprite)
		{
			// Sprites differ, so the run look is entered at once by putting the from-town sprite
			// on the rightmost slot.
			StartTransitionEnvironment(false);
		}
		else
		{
			// Town and run sprites match, so every slot simply gets the town sprite right away.
			for (int i = 0; i < backgroundCloseSlots.Length; i++)
			{
				SetBackgroundCloseSprites(i);
			}
		}
	}

	void SetBackgroundCloseSprites(int slot)
	{
		if (isDefault)
		{
			backgroundRenderers[slot].sprite = defaultSprite;
		}
		else
		{
			backgroundRenderers[slot].sprite = sprite;
		}
	}

	public void StartTransitionEnvironment(bool isDefault)
	{
		this.isDefault = isDefault;

		if (!isDefault)
		{
			// Finds the slot with the largest x, the one entering from the right, and swaps only
			// that slot immediately. Stage NONE then gives later wraps the run sprite.
			int lastIndex = backgroundRenderers.Length - 1;

			for (int i = 0; i < backgroundRenderers.Length; i++)
			{
				if (backgroundRenderers[i].transform.position.x > backgroundRenderers[lastIndex].transform.position.x)
				{
					lastIndex = i;
				}
			}
			backgroundRenderers[lastIndex].sprite = transitionFromDefaultSprite;

			transitionStage = TransitionStage.NONE;
		}
		else
		{
			// The back-to-town case changes nothing now; the transition sprite appears on the next
			// wrapped slot.
			transitionStage = TransitionStage.NEXT_BG_TRANSITION;
		}
	}

	void SetTransitionBackground(int slotNum)
	{
		if (isDefault)
		{
			backgroundRenderers[slotNum].sprite = transitionToDefaultSprite;
		}
		else
		{
			backgroundRenderers[slotNum].sprite = transitionFromDefaultSprite;
		}
	}

	void Update()
	{
		if (!initialised || !CharacterManager.instance.IsMetaDataInitialised)
		{
			return;
		}

		float characterForwardSpeed = PartyController.instance.ActiveCharacter.GetCharacterForwardSpeed();

		for (int i = 0; i < backgroundCloseSlots.Length; i++)
		{
			// Parallax!
			backgroundCloseSlots[i].transform.position = backgroundCloseSlots[i].transform.position.CopyWithX(backgroundCloseSlots[i].transform.position.x + paralaxSpeed * characterForwardSpeed * Time.deltaTime);

			// If the sprite has exited the bounds of the camera viewport, we need to clear and respawn it on the other end of the stage
			if (backgroundCloseSlots[i].transform.position.x < mainCameraPos.position.x - ((cameraWidth) * 1.5f))
			{
				int previousIndex = i - 1;
				if (previousIndex < 0)
				{
					previousIndex = backgroundCloseSlots.Length - 1;
				}
				// The recycled slot is placed after the slot before it in the array, wrapping from
				// 0 to the last index, with 0.1 of overlap to hide seams. For example, a previous
				// slot at x = 20 with width 10 puts this slot at 29.9.
				backgroundCloseSlots[i].transform.position = backgroundCloseSlots[i].transform.position.CopyWithX(backgroundCloseSlots[previousIndex].transform.position.x + (backgroundRenderers[previousIndex].bounds.size.x - 0.1f));

				if (transitionStage == TransitionStage.NEXT_BG_TRANSITION)
				{
					SetTransitionBackground(i);
					transitionStage = TransitionStage.NEXT_BG_CHANGE_FIRST;
				}
				else if (transitionStage == TransitionStage.NEXT_BG_CHANGE_FIRST)
				{
					SetBackgroundCloseSprites(i);
					transitionStage = TransitionStage.NEXT_BG_CHANGE_SECOND;
				}
				else if (transitionStage == TransitionStage.NEXT_BG_CHANGE_SECOND)
				{
					SetBackgroundCloseSprites(i);
					transitionStage = TransitionStage.NONE;
				}
				else
				{
					SetBackgroundCloseSprites(i);
				}
			}
		}
	}

	/// <summary>
	/// Only positions and the stage are reset; the sprites stay as they were.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < backgroundCloseSlots.Length; i++)
		{
			backgroundCloseSlots[i].transform.position = backroundSlotDefaultPositions[i];
		}
		transitionStage = TransitionStage.NONE;
	}
}
