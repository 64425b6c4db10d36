namespace Branevia.hcapi.model.request.leaderboard
{
    /// <summary>
    /// Asks for the best scores of a leaderboard (the first count entries) and the user's own rank.
    /// </summary>
    public class GetScoreRequest : Request
    {
        public string leaderboardId;

        public string userId;

        public int count = 10;

        /// <summary>The values the hash signs, in order.</summary>
        public override string[] GetProperties()
        {
            return new string[] { leaderboardId, userId, count.ToString() };
        }
    }
}
