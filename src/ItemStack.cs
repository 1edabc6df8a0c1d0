/*
 * Serializable pairing of a short code string with an integer amount.
 */
using UnityEngine;

[System.Serializable]
public class ItemStack
{
    public string shortCode;
    public int amount;
}
