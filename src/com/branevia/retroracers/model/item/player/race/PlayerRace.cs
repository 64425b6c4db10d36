/*
 * Profile record of an unlocked race and its results, held in public fields so the profile
 * serializers can write them; Update copies them from another PlayerRace.
 */
using System;
using com.branevia.retroracers.model.item.game.race;

namespace com.branevia.retroracers.model.item.player.race
{
    /// <summary>
    /// A race the player has unlocked and its best results. BestPosition 0 means no finish yet.
    /// </summary>
    [Serializable]
    public class PlayerRace : PlayerItem
    {
        public int TimesRaced;
        public int BestPosition;
        public double BestTime;
        public int Score;
        public bool HasProScore;
        public int TokensCollected;
        public int CoinsCollected;
        public int FuelRemaining;
        public int MinCollisionCount;
        public bool isPlayed;

        public PlayerRace()
        {
        }

        public PlayerRace(Race p_race) : base(p_race)
        {
        }

        /// <summary>
        /// A plain copy, not a merge: with BestPosition 1 here and 3 in p_other, the result is 3; a
        /// p_other that is not a PlayerRace changes only the base fields.
        /// </summary>
        public override void Update(PlayerItem p_other)
        {
            base.Update(p_other);
            PlayerRace other = p_other as PlayerRace;
            if (other == null) return;
            TimesRaced = other.TimesRaced;
            BestPosition = other.BestPosition;
            BestTime = other.BestTime;
            Score = other.Score;
            HasProScore = other.HasProScore;
            TokensCollected = other.TokensCollected;
            CoinsCollected = other.CoinsCollected;
            FuelRemaining = other.FuelRemaining;
            MinCollisionCount = other.MinCollisionCount;
            isPlayed = other.isPlayed;
        }
    }
}
