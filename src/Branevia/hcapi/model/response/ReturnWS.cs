namespace Branevia.hcapi.model.response
{
    /// <summary>
    /// Reply of a leaderboard call; for getScore, data is a Leaderboard.
    /// </summary>
    public class ReturnWS
    {
        public bool success;

        public object data;
    }
}
