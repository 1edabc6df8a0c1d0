/*
 * Clickable mine cart. Update shows the gold pile and enables the collider only while gold is
 * banked, and it keeps the collider off while the cart is moving. MoveCart starts the move
 * animation and marks the cart as moving. EmptyCart collects the banked gold and snaps and pauses
 * the gold tracker, and StopMoving clears the moving flag and unpauses it.
 */
using System.Collections.Generic;
using UnityEngine;

public class mineCartEvent : MonoBehaviour
{
    [SerializeField]
    StatTrackerUI goldTracker;

    [SerializeField]
    List<GameObject> goldObjects;

    Animator anim;
    BoxCollider2D boxCollider;

    bool moving;

    void Start()
    {
        anim = GetComponent<Animator>();
        boxCollider = GetComponent<BoxCollider2D>();
    }

    public void EmptyCart()
    {
        IdleManager.instance.EarnBankedGold();
        goldTracker.SnapValue();
        goldTracker.SetIsPaused(true);
    }

    public void StopMoving()
    {
        moving = false;
        goldTracker.SetIsPaused(false);
    }

    public void Update()
    {
        bool buttonEnabled = IdleManager.instance.bankedGold > 0;

        goldObjects.ForEach(x => x.SetActive(buttonEnabled));
        // Disabling the collider while moving blocks a second click until StopMoving runs.
        boxCollider.enabled = buttonEnabled && !moving;
    }

    public void MoveCart()
    {
        anim.SetTrigger("move");
        moving = true;
    }
}
