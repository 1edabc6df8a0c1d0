/*
 * Kept across scenes from the starting scene on: its presence tells the game scene that the game
 * was started properly (StartingSceneSwitcher), and StartSession moves on to the game scene.
 */
using UnityEngine;

namespace ForeverQuest
{
    public class SceneManager : MonoBehaviour
    {
        public static readonly string GAME_SCENE = "gameScene";

        public static SceneManager instance;

        void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void StartSession()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(GAME_SCENE);
        }
    }
}
