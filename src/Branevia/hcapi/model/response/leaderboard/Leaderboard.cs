namespace Branevia.hcapi.model.response.leaderboard
{
    /// <summary>
    /// The data of a getScore reply. No caller reads a field of it yet.
    /// </summary>
    public class Leaderboard
    {
    }
}
