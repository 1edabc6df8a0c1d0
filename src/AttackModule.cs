/*
 * Pluggable attack behaviour asset; subclasses must implement Attack, while Init and OnUpdate
 * default to doing nothing.
 */
using UnityEngine;

public abstract class AttackModule : ScriptableObject
{
    public virtual void Init(AnimatedCharacter character) { }
    public abstract void Attack(AnimatedCharacter character);
    public virtual void OnUpdate(AnimatedCharacter character) { }
}
