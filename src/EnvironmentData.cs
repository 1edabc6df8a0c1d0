/*
 * Stores one environment's settings as a Unity ScriptableObject asset that can be created from the
 * editor's Create menu. The settings cover starting terrain counts and the standard tile, parallax
 * values and sprites for the far and mid background layers, transition sprites and terrain pieces,
 * and background element prefabs. The class only holds data and has no methods.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (menuName = "ForeverQuest/EnvironmentData")]
public class EnvironmentData : ScriptableObject 
{
    public string key;
    public int initialPieces;
    public int totalInitallyPlainTiles;
    public TerrainPiece standardTerrainTile;
    [Header ("Progress Bar")]
    public Sprite progressBarSprite;
    [Header ("Far")]
    public float defaultFarParalax;
    public Sprite defaultFarSprite;
    /// <summary>
    /// Each layer pairs a default parallax value and sprite with this environment's own.
    /// </summary>
    public float farParalax;
    public Sprite farSprite;

    [Header ("Mid")]
    public float defaultMidParalax;
    public Sprite defaultMidSprite;
    public float midParalax;
    public Sprite midSprite;
    [Header ("Transition")]
    public Sprite toDefaultMidSprite;
    public Sprite toDefaultFarSprite;
    public Sprite fromDefaultMidSprite;
    public Sprite fromDefaultFarSprite;
    [Header ("Terrain transition")]
    public TerrainPiece transitionToDefault;
    public TerrainPiece transitionFromDefault;
    [Header ("Elements")]
    public List<BackgroundElementsController> elementPrefabs;
}
