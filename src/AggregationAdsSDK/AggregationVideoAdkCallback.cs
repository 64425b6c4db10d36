/*
 * Declares string constants naming the video ad outcomes: a playback error, and whether a reward
 * may or may not be granted.
 */
namespace AggregationAdsSDK
{
    /// <summary>
    /// 视频广告回调
    /// </summary>
    public static class AggregationVideoAdkCallback
    {
        public const string PlayVideoAdError = "PlayVideoAdError";

        public const string AggregationVideoAdCanSendReward = "AggregationVideoAdCanSendReward";

        public const string AggregationVideoAdCannotSendReward = "AggregationVideoAdCannotSendReward";
    }
}
