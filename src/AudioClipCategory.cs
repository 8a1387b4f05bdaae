/*
 * A named group of sound clips, of which SoundTable picks one at random (footprints, wind, ...).
 */
using System;

[Serializable]
public class AudioClipCategory
{
    public string name;
    public AudioClipInfo[] clips;
}
