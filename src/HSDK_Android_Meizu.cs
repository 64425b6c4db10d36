/*
 * Lazily fetches one channel's native ad manager singleton and forwards interstitial ad requests
 * to it; Init must run before ShowInterstitialAd.
 */
using UnityEngine;

public class HSDK_Android_Meizu
{
	public bool isSNSAccountChanaged = false;

	AndroidJavaObject adManager;
	public int currentLoginType = 0;

	public int startLoginType = 0;

	public void Init()
	{
		if (adManager != null) return;

		var adManaClass = new AndroidJavaClass("np.dalnorex.horizonchase.MeizuAdManager");
		adManager = adManaClass.CallStatic<AndroidJavaObject>("getInstance");
	}

	public void ShowInterstitialAd(string blockId)
	{
		adManager.Call("ShowInterstitialAd", blockId);
	}
}
