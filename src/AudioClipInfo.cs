/*
 * A sound clip with the volume it is played at (SoundTable).
 */
using System;
using UnityEngine;

[Serializable]
public class AudioClipInfo
{
    public AudioClip clip;
    public float volume;
}
