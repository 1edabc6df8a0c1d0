/*
 * Acts as a campfire trigger: when an AnimatedCharacter enters it, forward collisions are turned
 * back on, and during play the CampfireManager given to Init is told the campfire was reached.
 * SetState switches the colliders and the fire sprite together.
 */
using UnityEngine;

public class Campfire : MonoBehaviour
{
	public LayerMask stopMovementLayerMask;

	private CampfireManager campfireManager;
	public SpriteRenderer fire;
	public ParticleSystem smoke;

	public void Init( CampfireManager campfireManager)
	{
		this.campfireManager = campfireManager;
	}

	private void OnTriggerEnter2D( Collider2D other)
	{
		AnimatedCharacter character = other.gameObject.GetComponent<AnimatedCharacter>();
		if( character != null)
		{
			character.EnableForwardCollisions(); //Re-enable forward collisions once the character has passed campfire
			if( SessionManager.instance.currentGameStatus == SessionManager.GameStatus.IN_PLAY)
			{
				campfireManager.ReachedCampfire();
			}
		}
	}

	public void SetState(bool lit)
	{
		BoxCollider2D[] colliders = GetComponents<BoxCollider2D>();
		foreach( BoxCollider2D collider in colliders)
		{
			collider.enabled = lit;
		}

		this.fire.gameObject.SetActive( lit);

		// Smoke plays only when the fire is put out.
		if( !lit)
		{
			smoke.Play();
		}
	}
}
