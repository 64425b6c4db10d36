/*
 * Declares leaderboard set and get calls that return a bool and deliver a ReturnWS result through
 * a callback.
 */
using System;
using Branevia.hcapi.model.request.leaderboard;

namespace Branevia.hcapi.interfaces
{
    public interface ILeaderboardService
    {
        bool setScore(SetScoreRequest request, Action<model.response.ReturnWS> scoreCallback);
        bool getScore(GetScoreRequest request, Action<model.response.ReturnWS> scoreCallback);
    }
}
