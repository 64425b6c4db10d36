namespace AggregationAdsSDK
{
    /// <summary>
    /// 插屏广告回调
    /// </summary>
    public static class AggregationInterstitialAdCallback
    {
        /// 插屏广告关闭
        public const string AggregationInterstitialDismissScreen = "AggregationInterstitialDismissScreen";

        /// 插屏广告弹出显示
        public const string AggregationInterstitialPresentScreen = "AggregationInterstitialPresentScreen";
    }
}
