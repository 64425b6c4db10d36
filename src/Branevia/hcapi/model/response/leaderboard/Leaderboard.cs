namespace Branevia.hcapi.model.response.leaderboard
{
    /// <summary>
    /// The data of a getScore reply: the best entries, and the asking user's rank (0 when the user
    /// has no score) and score.
    /// </summary>
    public class Leaderboard
    {
        public string leaderboardId;

        public LeaderboardEntry[] scores;

        public int userRank;

        public long userScore;
    }
}
