using UnityEngine;

namespace com.branevia.retroracers.model.item.game.race.ui
{
    /// <summary>
    /// Race preview art, loaded from Resources "UIData/&lt;raceId&gt;_ui".
    /// </summary>
    public class RaceUIData : ScriptableObject
    {
        public Texture DayTexture;
        public Texture NightTexture;
        public Texture AlphaTexture;
        public AnimationClip EnvironmentAnimation;
    }
}
