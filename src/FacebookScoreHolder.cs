using System;
using UnityEngine;

public class FacebookScoreHolder : MonoBehaviour
{
    public void SetupFacebookLeaderboard(string p_raceId)
    {
        throw new NotImplementedException();
    }

    public void StoreFacebookScore(double p_seconds)
    {
        throw new NotImplementedException();
    }
}
