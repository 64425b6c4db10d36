/*
 * A serializable change from one lane count to another, with the texture drawn for it.
 */
using System;
using UnityEngine;

[Serializable]
public class TrackTransitionInfo
{
    public int OriginalNumberOfLanes;
    public int NewNumberOfLanes;
    public Texture TransitionTexture;
}
