/*
 * Its Start and Update are empty, so it adds no behaviour.
 */
using UnityEngine;

public class CraftingBlueprintUI : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
