/*
 * Keeps a constant number of decorative sprites, such as scenery, drifting at a parallax speed.
 * Each one is chosen at random from either a town set or a run set. Setup fills the pool, Update
 * recycles elements that fall far behind the camera, and TransitionDefault swaps out everything
 * ahead of a given x when the environment changes. Spawn positions chain rightwards from the most
 * recently added element and are pushed away from hazard tiles through the terrain controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundElementsController : MonoBehaviour
{
	// SORTING LAYERS NEED TO BE SET FOR EACH PREFAB

	[Header("Sprites")]
	public Sprite[] defaultSpawnableSprites;
	/// <summary>
	/// The sprite, chance and height arrays within each set are indexed together and must have
	/// matching lengths.
	/// </summary>
	public Sprite[] spawnableSprites;

	[Header("Appearance chance")]
	public int[] defaultSpawnChances;
	public int[] spawnChances;

	[Header("Spawn height")]
	public float[] defaultSpawnHeightMin;
	public float[] defaultSpawnHeightMax;
	public float[] spawnHeightMin;
	public float[] spawnHeightMax;

	[Header("Misc params")]
	public int maxSimultaneousElements;
	public int minDistanceSpread;
	public int maxDistanceSpread;
	public int layerSortOrder;
	public float paralaxSpeed;

	public string sortLayer = "Default";

	List<GameObject> allSpawnedElements;
	Transform mainCameraPos;
	Transform elementAnchor;
	float cameraWidth;
	bool useDefault;

	public void Init()
	{
		mainCameraPos = Camera.main.transform;
		var height = Camera.main.orthographicSize * 2f;
		cameraWidth = height * Screen.width / Screen.height;
	}

	public void Setup(Transform farAnchor, Transform midAnchor)
	{

		// Only the layer named "Background" goes on the far anchor; every other layer name uses
		// the mid anchor.
		elementAnchor = sortLayer == "Background" ? farAnchor : midAnchor;

		allSpawnedElements = new List<GameObject>();
		useDefault = true;

		for (int i = 0; i < maxSimultaneousElements; i++)
		{
			SpawnElement();
		}
	}

	public void TransitionDefault(bool isDefault, Vector2 clearFromPosition)
	{
		useDefault = isDefault;

		// Elements are collected first and removed afterwards, because removing from a list while
		// enumerating it throws.
		List<GameObject> toRemove = new List<GameObject>();

		foreach (GameObject element in allSpawnedElements)
		{
			if (element.transform.position.x > clearFromPosition.x)
			{
				toRemove.Add(element);
			}
		}
		foreach (GameObject element in toRemove)
		{
			Destroy(element);
			allSpawnedElements.Remove(element);
		}

		// Replacements use the newly chosen set and chain on from the last element left in the
		// list, so the pool size stays the same.
		for (int i = 0; i < toRemove.Count; i++)
		{
			SpawnElement();
		}
	}

	void SpawnElement()
	{
		float spawnHeight;

		Sprite elementSprite = PickEnvironmentElementSprite(out spawnHeight);

		GameObject spawnedObj = new GameObject(elementSprite.name);

		spawnedObj.transform.SetParent(elementAnchor);

		SpriteRenderer elementRenderer = spawnedObj.AddComponent<SpriteRenderer>();
		elementRenderer.sprite = elementSprite;
		elementRenderer.sortingLayerName = sortLayer;
		elementRenderer.sortingOrder = layerSortOrder;

		// The list's last entry is always the most recently spawned element, because removals
		// never touch the end order and additions append.
		float positionX;
		if (allSpawnedElements.Count == 0)
		{
			positionX = -2f;
		}
		else
		{
			positionX = allSpawnedElements[allSpawnedElements.Count - 1].gameObject.transform.position.x;
		}

		// The integer overload of Random.Range excludes its maximum, so a spread of 2 to 5 adds 2,
		// 3 or 4.
		positionX += Random.Range(minDistanceSpread, maxDistanceSpread);

		positionX = SessionManager.instance.terrainController.GetNextClearPosition(positionX);

		allSpawnedElements.Add(spawnedObj);

		spawnedObj.transform.position = new Vector3(positionX, spawnHeight, 0);
	}

	Sprite PickEnvironmentElementSprite(out float spawnHeight)
	{
		int spawnableIndex;

		Sprite returnedElement;

		// The roll lies in 0 to 99. The loop does not break, so the highest index whose chance
		// exceeds the roll wins. With chances [100, 30], a roll of 10 picks index 1 and a roll of
		// 50 picks index 0. Index 0 is the fallback when nothing matches.
		int spawnRoll = Random.Range(0, 100);

		if (useDefault)
		{
			returnedElement = defaultSpawnableSprites[0];
			spawnableIndex = 0;

			for (int i = 0; i < defaultSpawnChances.Length; i++)
			{
				if (spawnRoll < defaultSpawnChances[i])
				{
					returnedElement = defaultSpawnableSprites[i];
					spawnableIndex = i;
				}
			}
			spawnHeight = Random.Range(defaultSpawnHeightMin[spawnableIndex], defaultSpawnHeightMax[spawnableIndex]);
		}
		else
		{
			returnedElement = spawnableSprites[0];
			spawnableIndex = 0;

			for (int i = 0; i < spawnChances.Length; i++)
			{
				if (spawnRoll < spawnChances[i])
				{
					returnedElement = spawnableSprites[i];
					spawnableIndex = i;
				}
			}
			spawnHeight = Random.Range(spawnHeightMin[spawnableIndex], spawnHeightMax[spawnableIndex]);
		}
		return returnedElement;
	}

	void Update()
	{
		if (!SessionManager.instance.initialised || !CharacterManager.instance.IsMetaDataInitialised)
		{
			return;
		}

		float characterForwardSpeed = PartyController.instance.ActiveCharacter.GetCharacterForwardSpeed();

		for (int i = 0; i < allSpawnedElements.Count; i++)
		{
			allSpawnedElements[i].transform.position += (paralaxSpeed * characterForwardSpeed * Time.deltaTime * Vector3.right);
		}

        List<GameObject> toRemove = new List<GameObject>();

		for (int i = 0; i < allSpawnedElements.Count; i++)
		{
			// Elements are cleared at 2.5 camera widths behind, farther than the background slots'
			// 1.5.
			if (allSpawnedElements[i].transform.position.x < mainCameraPos.position.x - ((cameraWidth * 2.5f)))
			{
                toRemove.Add(allSpawnedElements[i]);
			}
		}

		foreach (var element in toRemove)
		{
			Destroy(element);
            allSpawnedElements.Remove(element);
            // One element is spawned for each one removed, keeping the count at
            // maxSimultaneousElements.
            SpawnElement();
        }

	}

	/// <summary>
	/// Spawned objects are parented to the anchor given to Setup, not to this object, so they are
	/// destroyed here explicitly.
	/// </summary>
	void OnDestroy()
	{
		if (allSpawnedElements != null)
		{
			foreach (GameObject element in allSpawnedElements)
			{
				Destroy(element.gameObject);
			}
		}
	}
}
