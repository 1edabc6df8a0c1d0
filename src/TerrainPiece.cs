/*
 * Reports a tile's width as its first child's sprite width multiplied by tileWidth; isHazard marks
 * tiles that decorations keep away from.
 */
using UnityEngine;

public class TerrainPiece : MonoBehaviour {
	public int tileWidth;
	public bool isHazard;
	public float terrainWidth { get; private set; }

	bool initialised = false;

	public float GetWidth()
	{
		if (!initialised)
		{
			terrainWidth = gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>().bounds.size.x * tileWidth;
		}
		return terrainWidth;
	}
}
