using System;

namespace Branevia.hcapi.model.request.leaderboard
{
    public class GetScoreRequest : Request
    {
        public override string[] GetProperties()
        {
            throw new NotImplementedException();
        }
    }
}
