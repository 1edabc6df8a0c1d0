using UnityEngine;
using UnityEngine.UI;

public class PauseButton : MonoBehaviour
{
	public bool paused;
	public Image buttonImage;
	public Sprite enabledSprite;
	public Sprite disabledSprite;

	private void Start()
	{
		this.RefreshUI();
	}

	public void ButtonPress()
	{
		this.paused = !this.paused;

		Time.timeScale = (this.paused) ? 0 : 1;

		this.RefreshUI();
	}

	private void RefreshUI()
	{
		// Set the sprite based on the paused state of the game
		this.buttonImage.sprite = (this.paused) ? this.enabledSprite : this.disabledSprite;
	}
}
