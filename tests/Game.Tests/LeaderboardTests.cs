/*
 * Starts the game server on port 18090, sends three signed scores and one signed read through the
 * client's call classes, and checks the ranking that comes back. The server is stopped in the
 * finally block even when an assertion fails, so a later test can start it again on the same port.
 */
using Branevia.hcapi.model;
using Branevia.hcapi.model.request.leaderboard;
using Branevia.hcapi.model.response;
using Branevia.hcapi.model.response.leaderboard;
using Branevia.hcapi.services;
using Branevia.hcapi.services.calls.leaderboard;
using Branevia.hcapi.services.util;
using Xunit;

public class LeaderboardTests
{
    /// <summary>
    /// Turns a callback-style Process call into a return value: whatever the callback received is
    /// returned, or null if it has not run by the time process returns.
    /// </summary>
    private static ReturnWS Send<R>(System.Action<R, System.Action<ReturnWS>> process, R request)
    {
        ReturnWS reply = null;
        process(request, r => reply = r);
        return reply;
    }

    // Two scores set through the client's calls (signed by HashProvider) are read back ranked, the
    // user's own rank with them; a lower score does not replace a user's best.
    [Fact]
    public void ScoresSetAreReadBackRanked()
    {
        const string url = "http://127.0.0.1:18090";
        GameServer.Start(18090);
        try
        {
            var hash = new HashProvider(new GoogleCloudSettings { AppSecret = "secret" });
            foreach (var (user, score) in new[] { ("u1", 1200L), ("u2", 1500L), ("u1", 900L) })
            {
                var set = new SetScoreRequest { leaderboardId = "endless", userId = user, name = "Player " + user, score = score };
                set.hash = hash.BuildHash(set);
                Assert.True(Send<SetScoreRequest>(new CallSetScore(url, new WebRequestForTests()).Process, set).success);
            }
            var get = new GetScoreRequest { leaderboardId = "endless", userId = "u1" };
            get.hash = hash.BuildHash(get);
            Assert.True(hash.ValidateHash(get));
            var board = (Leaderboard)Send<GetScoreRequest>(new CallGetScore(url, new WebRequestForTests()).Process, get).data;

            Assert.Equal(new[] { ("u2", 1500L), ("u1", 1200L) }, System.Array.ConvertAll(board.scores, e => (e.userId, e.score)));
            // u1 sent 1200 then 900, so its kept score is 1200, ranked second behind u2's 1500.
            Assert.Equal((2, 1200L), (board.userRank, board.userScore));
        }
        finally
        {
            GameServer.Stop();
        }
    }
}
