/*
 * Plays a looping sprite animation on an image. Setup stores the frames and shows frame 0, and a
 * coroutine started in Start advances one frame every 0.05 seconds, wrapping at the end. The
 * frames must be supplied before the first tick, since the loop indexes the array unchecked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterIdle : MonoBehaviour
{
    public Image targetImage;

    private Sprite[] sprites;
    private int currIndex;

    public void Setup(Sprite[] sprites)
    {
        currIndex = 0;
        this.sprites = sprites;
        targetImage.sprite = sprites[currIndex];
    }
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(NextSprite());
    }

    private IEnumerator NextSprite()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.05f);
            currIndex++;
            // With three frames the index runs 1, 2, 0, 1, and so on.
            if (currIndex == sprites.Length) currIndex = 0;
            targetImage.sprite = sprites[currIndex];
        }
    }

} // End of class
