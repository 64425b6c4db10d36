/// <summary>
/// One row of a results leaderboard: player, rank position, time in seconds, avatar url and VIP
/// level.
/// </summary>
public class FacebookScoreTransport
{
    public string PlayerId;

    public string PlayerName;

    public int Position;

    public double Score;

    public string PlayerTexture;

    public int IsVip;

    public FacebookScoreTransport(string p_playerId, string p_playerName, int p_position, double p_score, string p_playerTexture, int p_isVip)
    {
        PlayerId = p_playerId;
        PlayerName = p_playerName;
        Position = p_position;
        Score = p_score;
        PlayerTexture = p_playerTexture;
        IsVip = p_isVip;
    }
}
