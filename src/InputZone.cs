/*
 * Swaps the attack and jump button images between normal and pressed sprites according to a
 * two-value State.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputZone : MonoBehaviour {

    public enum State
    {
        NORMAL,
        DOWN
    }

    public GameObject commands;

    public Image attackImage;
    public Image jumpImage;

    public Sprite attackNormal;
    public Sprite attackDown;

    public Sprite jumpNormal;
    public Sprite jumpDown;

	void Start () {
		
	}

    public void SetAttackButtonImage(State newState)
    {
        // Any state other than DOWN shows the normal sprite.
        attackImage.sprite = newState == State.DOWN ? attackDown : attackNormal;  
    }

    public void SetJumpButtonImage(State newState)
    {
        jumpImage.sprite = newState == State.DOWN ? jumpDown : jumpNormal;
    }
}
