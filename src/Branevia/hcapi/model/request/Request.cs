namespace Branevia.hcapi.model.request
{
    /// <summary>
    /// A leaderboard request, sent as JSON. hash is the MD5 of its GetProperties values and the app
    /// secret (HashProvider).
    /// </summary>
    public abstract class Request
    {
        public string hash;

        public abstract string[] GetProperties();
    }
}
