/*
 * Base asset for sounds that play themselves on a given AudioSource.
 */
using UnityEngine;

public abstract class AudioEvent : ScriptableObject
{
    public abstract void Play(AudioSource source);
}
