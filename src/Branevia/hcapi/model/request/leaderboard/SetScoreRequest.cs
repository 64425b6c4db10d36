namespace Branevia.hcapi.model.request.leaderboard
{
    /// <summary>
    /// Posts a user's score to a leaderboard; the service keeps each user's best.
    /// </summary>
    public class SetScoreRequest : Request
    {
        public string leaderboardId;

        public string userId;

        public string name;

        public long score;

        /// <summary>The values the hash signs, in order.</summary>
        public override string[] GetProperties()
        {
            return new string[] { leaderboardId, userId, name, score.ToString() };
        }
    }
}
