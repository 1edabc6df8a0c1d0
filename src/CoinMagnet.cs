/*
 * Pulls coins to this object. Colliders with a CoinPickupBehaviour that enter the trigger are
 * tracked and moved toward it each frame. Each is picked up once it is within 0.1 units.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinMagnet : MonoBehaviour
{
	public CircleCollider2D collider;
	List<Transform> coins;

	public void Awake()
	{
		coins = new List<Transform>();
	}

	public void SetState(bool enabled)
	{
		collider.enabled = enabled;
	}

	public void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.GetComponent<CoinPickupBehaviour>() != null)
			coins.Add(collision.transform);
	}

	void Update()
	{
		// Destroyed coins compare equal to null in Unity, so this drops them before they are
		// moved.
		coins.RemoveAll(x => x == null);

		List<Transform> tracked = new List<Transform>();

		foreach (Transform c in coins)
		{
			c.position = Vector2.MoveTowards(c.position, transform.position, 5.0f * Time.deltaTime);

			if (Vector2.Distance(c.position, transform.position) < 0.1f)
			{
				tracked.Add(c);
				c.GetComponent<CoinPickupBehaviour>().Pickup();
			}
		}

		// Removal waits until after the loop, because changing a list while enumerating it throws.
		foreach (Transform c in tracked)
			coins.Remove(c);
	}
}
