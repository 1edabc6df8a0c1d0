/*
 * Base asset for special attacks. Subclasses override PerformAttack, and the base version only
 * logs a message.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class SpecialAttackModule : ScriptableObject
{
    public string playerFacingName;

    public virtual void PerformAttack(AnimatedCharacter character)
    {
        Debug.Log("Undefined");
    }
}
