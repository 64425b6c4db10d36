using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One lap of the endless race: its road textures, props and spawners, and the environment that
/// fades in with it.
/// </summary>
public class EndlessLap : ScriptableObject
{
    public float LapLength;
    public List<SplineTextureInfo> TextureInfos;
    public List<PropData> PropData;
    public List<OtherPropData> OtherPropData;
    public List<EndlessPropGroupSpawner> GroupSpawner;
    public List<EndlessPropGroupSpawner> OtherSpawner;

    public Texture DayTexture;
    public Texture NightTexture;
    public Texture AlphaTexture;
    public AnimationClip Animation;
    public bool IgnorePreviousLapLastTexture;
    public float BackgroundPercentOffset;
    public float AnimationPercentOffset;
    public float LightFadePercentOffset;
}
