using System;

namespace Branevia.hcapi.model.request.leaderboard
{
    public class SetScoreRequest : Request
    {
        public override string[] GetProperties()
        {
            throw new NotImplementedException();
        }
    }
}
