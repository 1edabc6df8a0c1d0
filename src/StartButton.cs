/*
 * Button hook that starts a session through the scene manager.
 */
using UnityEngine;

public class StartButton : MonoBehaviour
{
    public void StartGame()
    {
        ForeverQuest.SceneManager.instance.StartSession();
    }
}
