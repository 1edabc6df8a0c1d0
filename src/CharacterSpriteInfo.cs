/*
 * An asset made from the editor's create menu that holds one character's sprites, idle frames,
 * animator, display offsets, flip flag and attack box.
 */
using UnityEngine;

[CreateAssetMenu(menuName="Forever Quest/Character")]
public class CharacterSpriteInfo : ScriptableObject
{
	public string key;
	public Sprite sprite, deadSprite, miningSprite;
	public Sprite[] idleSprites;
	public RuntimeAnimatorController animator;
	public float yOffset, portraitScale;

	public bool xFlip;

	public Vector2 attackSize, attackOffset;
}
