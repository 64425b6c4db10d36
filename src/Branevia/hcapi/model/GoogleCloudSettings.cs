namespace Branevia.hcapi.model
{
    /// <summary>
    /// Settings of the leaderboard service; AppSecret signs the requests (HashProvider).
    /// </summary>
    public class GoogleCloudSettings
    {
        public string AppSecret;
    }
}
