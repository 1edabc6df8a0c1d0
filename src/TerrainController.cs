/*
 * Generates an endless strip of terrain tiles and coordinates environment changes between the home
 * town and a run. Setup loads the environment asset matching the terrain data's key. It spawns the
 * initial tiles on the first call only, configures both background controllers, and instantiates
 * the decoration controllers. Update recycles one off-screen tile per frame, and each new tile is
 * placed at the previous tile's right edge. Two flags make the first tile after Setup a from-town
 * transition tile, and the first tile after TransitionBackToTown a to-town tile. The decorations
 * ahead of that tile are swapped at the same moment.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TerrainController : MonoBehaviour {

	public readonly float DEFAULT_TERRAIN_HEIGHT = -1.0f;
	public GameObject piecesParent;
    public static TerrainController instance;

    readonly float INITIAL_PIECE_X_POS = -4f;
	readonly float CAMERA_VIEWPORT_WIDTH = 10f;
    
	[SerializeField] BackgroundController farBackground;
	[SerializeField] BackgroundController midBackground;
	TerrainPiece standardTile;

	[SerializeField] Transform farAnchor;
	[SerializeField] Transform midAnchor;
	[SerializeField] Image progressBarBackground;

	/// <summary>
	/// The first standard tile and terrain data ever seen are kept as the town look that
	/// TransitionBackToTown restores.
	/// </summary>
	TerrainPiece defaultStandardTile;

	SessionManager gameSceneManager;
	List<TerrainPiece> allPieces;
	GameObject previousPiece;
	Transform mainCameraPos;
	bool generationActive;

	TerrainData terrainData;
	TerrainData defaultTerrainData;
	EnvironmentData environmentData;

	List<BackgroundElementsController> backgroundElementsControllers;

	bool spawnedFirstPieceInRun;
	bool spawnedLastPieceInRun;

	public void Init(SessionManager gameSceneManager)
    {
        instance = this;

        this.gameSceneManager = gameSceneManager;
		mainCameraPos = Camera.main.transform;
	}

	public void Setup(TerrainData data)
    {
		// Decoration controllers from an earlier Setup are destroyed before new ones are created.
		foreach (var element in FindObjectsOfType<BackgroundElementsController>())
		{
			Destroy(element.gameObject);
		}

		if (defaultTerrainData == null)
		{
			defaultTerrainData = data;
		}
		
		terrainData = data;

		EnvironmentData[] allEnvironmentData = Resources.LoadAll<EnvironmentData>("data/environment");
		environmentData = allEnvironmentData.FirstOrDefault(x => x.key == data.environmentKey);
		if (environmentData == null)
		{
			Debug.LogError("Couldn't find environment data " + data.environmentKey);
		}

		progressBarBackground.sprite = environmentData.progressBarSprite;

		ToggleGenerating(true);

		standardTile = environmentData.standardTerrainTile;

		if (defaultStandardTile == null)
		{
			defaultStandardTile = standardTile;
		}

		// Set true for now so the initial tiles spawned below do not trigger a transition; it is
		// cleared at the end of Setup.
		spawnedFirstPieceInRun = true;

		if (allPieces == null)
		{
			// first time setup
			allPieces = new List<TerrainPiece>();

			for (int i = 0; i < environmentData.initialPieces; i++)
			{
				// The first totalInitallyPlainTiles tiles are forced to the standard tile.
				SpawnTerrainPiece(i < environmentData.totalInitallyPlainTiles);
			}
		}

		farBackground.Setup(
			environmentData.toDefaultFarSprite,
			environmentData.fromDefaultFarSprite,
			environmentData.farSprite,
			environmentData.defaultFarSprite,
			environmentData.farParalax,
			environmentData.defaultFarParalax
		);

		midBackground.Setup(
			environmentData.toDefaultMidSprite,
			environmentData.fromDefaultMidSprite,
			environmentData.midSprite,
			environmentData.defaultMidSprite,
			environmentData.midParalax,
			environmentData.defaultMidParalax
		);

		backgroundElementsControllers = new List<BackgroundElementsController>();
		foreach (BackgroundElementsController element in environmentData.elementPrefabs)
		{
			var controller = Instantiate(element, transform);
			backgroundElementsControllers.Add(controller);
			controller.Init();
			controller.Setup(farAnchor, midAnchor);
		}


		// Cleared here so the next tile spawned by Update becomes the from-town transition tile.
		spawnedFirstPieceInRun = false;
		spawnedLastPieceInRun = false;
	}

	public void TransitionBackToTown()
	{
		terrainData = defaultTerrainData;
		standardTile = defaultStandardTile;
		// The next spawned tile becomes the to-town transition tile, after which town tiles and
		// weighting resume.
		spawnedLastPieceInRun = true;
	}

	public void TransitionBackToTownFarBackground()
    {
		farBackground.StartTransitionEnvironment(true);
		midBackground.StartTransitionEnvironment(true);
	}

	void TransitionBackgroundElements(bool isDefault, Vector2 transitionFromPosition) {
		foreach (BackgroundElementsController element in backgroundElementsControllers)
		{
			element.TransitionDefault(isDefault, transitionFromPosition);
		}
	}

	public void SpawnTerrainPiece(bool forcePlain)
	{
		bool transitionBackToTown = false;
		bool transitionFromTown = false;

		int totalWeights = terrainData.weighting.Sum(x => x);
		int chosenWeight = Random.Range(0, totalWeights);
		var chosenTile = standardTile;

		if (!spawnedFirstPieceInRun) {
			// The right edge of the previous tile is where the new tile starts, so decorations
			// beyond it switch to the run set.
			float transitionOnX = previousPiece.transform.position.x + previousPiece.GetComponent<TerrainPiece>().GetWidth();
			TransitionBackgroundElements(false, new Vector2(transitionOnX, DEFAULT_TERRAIN_HEIGHT));
			transitionFromTown = true;
            spawnedFirstPieceInRun = true;
		}
		else if (spawnedLastPieceInRun) {
			float transitionOnX = previousPiece.transform.position.x + previousPiece.GetComponent<TerrainPiece>().GetWidth();
			TransitionBackgroundElements(true, new Vector2(transitionOnX, DEFAULT_TERRAIN_HEIGHT));
            transitionBackToTown = true;
			spawnedLastPieceInRun = false;
		}

		// pick terrain based on weighting
		if (transitionFromTown)
		{
			chosenTile = environmentData.transitionFromDefault;
		}
		else if (transitionBackToTown)
		{
			chosenTile = environmentData.transitionToDefault;
		}
		else if (!forcePlain)
		{
			// A weighted pick over cumulative sums. With weights [3, 1, 6], the total is 10, and a
			// roll of 5 passes the sums 3 and 4 and stops at 10, choosing index 2. A null entry is
			// skipped, and the standard tile remains when none matches.
			var weighting = terrainData.weighting;
			int numberPassed = 0;
			for (int i = 0; i < weighting.Length; i++)
			{
				numberPassed += weighting[i];

				if (chosenWeight < numberPassed && terrainData.terrain[i] != null)
				{
					chosenTile = terrainData.terrain[i];
					break;
				}
			}
		}

		if (chosenTile != null)
        {
			// spawn the tile
			var spawnedPiece = Instantiate(chosenTile.gameObject);
			spawnedPiece.transform.SetParent(piecesParent.transform);

			allPieces.Add(spawnedPiece.GetComponent<TerrainPiece>());

			Vector2 spawnPosition;

			if (allPieces.Count == 1)
			{
				spawnPosition = new Vector2(INITIAL_PIECE_X_POS + mainCameraPos.position.x, DEFAULT_TERRAIN_HEIGHT);
			}
			else
			{
				float spawnX = previousPiece.transform.position.x + previousPiece.GetComponent<TerrainPiece>().GetWidth();
				// Tiles overlap by 0.01 to avoid visible gaps.
				spawnX -= 0.01f;

				spawnPosition = new Vector2(spawnX, DEFAULT_TERRAIN_HEIGHT);
			}

			spawnedPiece.transform.position = spawnPosition;

			previousPiece = spawnedPiece;
		}
	}
	
	void Update()
	{
		if (!generationActive)
		{
			return;
		}

		TerrainPiece toRemove = null;
		// The last tile in the list that lies more than 10 units left of the camera is the one
		// removed; only one is removed per frame.
		foreach (TerrainPiece piece in allPieces)
		{
			if (piece.transform.position.x < mainCameraPos.position.x - CAMERA_VIEWPORT_WIDTH)
			{
				toRemove = piece;
			}
		}
		if (toRemove != null)
		{
			allPieces.Remove(toRemove);
			Destroy(toRemove.gameObject);

			// Replacement tiles are forced plain while enemy spawning is disabled.
			SpawnTerrainPiece(!SessionManager.instance.enemySpawner.spawningEnabled);
		}
	}

	public void RemoveAll()
	{
		// The list is replaced with an empty one rather than set to null.
		allPieces = new List<TerrainPiece>();

		foreach (Transform child in piecesParent.transform)
		{
			Destroy(child.gameObject);
		}

		previousPiece = null;

		ToggleGenerating(false);
	}

	public void ToggleGenerating(bool generating)
    {
		generationActive = generating;
	}

	public float GetNextClearPosition(float desiredPositionX)
	{
		float returnX = desiredPositionX;

		foreach (TerrainPiece piece in allPieces)
		{
			if(piece.isHazard) { 

				// The desired x is compared against each hazard tile's x plus 1. For a hazard at
				// 10, a desired x of 11.3 is 0.3 away, so it returns 12 or 13. Later hazards
				// overwrite earlier matches, and each check uses the original desired x.
				if (Mathf.Abs((piece.gameObject.transform.position.x + 1.0f) - desiredPositionX) < 0.6f)
				{
					returnX = piece.gameObject.transform.position.x + 1.0f + Random.Range(1, 3);
				}

			}
		}

		return returnX;
	}
}
