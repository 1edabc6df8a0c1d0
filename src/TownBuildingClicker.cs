/*
 * Shows or hides this game object on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class TownBuildingClicker : MonoBehaviour
{
    public void SetState(bool show)
    {
        gameObject.SetActive(show);
    }
}
