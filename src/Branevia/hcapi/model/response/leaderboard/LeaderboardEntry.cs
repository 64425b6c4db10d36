namespace Branevia.hcapi.model.response.leaderboard
{
    /// <summary>One entry of a Leaderboard.</summary>
    public class LeaderboardEntry
    {
        public int rank;

        public string userId;

        public string name;

        public long score;
    }
}
