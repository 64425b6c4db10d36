using UnityEngine;

/// <summary>
/// A race level, loaded from Resources "LevelData/&lt;level&gt;_level".
/// </summary>
public class LevelData : ScriptableObject
{
    public GameObject Spline;
    public RaceData GameplayData;
    public AnimationClip EnvironmentAnimationClip;

    [Space(10)]
    public Texture DayTexture;
    public Texture NightTexture;
    public Texture AlphaTexture;

    [Space(10)]
    public float MinimapRotation;
    public float MinimapScale;
}
