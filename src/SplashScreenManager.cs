/*
 * Drives the title screen's startup. Start waits for the config and the native SDK, then begins an
 * additive load of the preload scene. For every channel but one it also loads the user profile.
 * After the preload, it swaps the Disable and Enable lists and marks the splash as played. Going
 * on to the map needs both that and ResourceDownloadComplete, and whichever happens last calls
 * _CheckGoToMap. Because the played flag is static, later loads of this scene skip straight to the
 * list swap.
 */
using System.Collections.Generic;
using Branevia;
using Branevia.DoctorAudio;
using Branevia.HorizonChase.UINavigation.Context;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashScreenManager : MonoBehaviour
{
	public string SplashFilename;

	public List<GameObject> EnableList;

	public List<GameObject> DisableList;

	public Color SplashBackgroundColor = Color.black;

	[SerializeField]
	private Button _btnTouchToStart;

	[SerializeField]
	private GameObject _snsLoginBar;

	[SerializeField]
	private Animator _logoAnimator;

	[SerializeField]
	private Animator _titleAnimator;

	[SerializeField]
	private GameObject _loadingBlocker;

	private const float TIMEOUT_SOCIAL_AUTH = 8f;

	private const float TIMEOUT_PROFILE_LOAD = 15f;

	private const float TIMEOUT_RECEIPT_VALIDATION = 3f;

	/// <summary>
	/// Static, so it keeps its value across scene reloads for the rest of the process.
	/// </summary>
	private static bool m_played;

	private bool _isResourceAddtionalOtherLoaded;

	private bool _isResourceDownloadComplete;

	private System.Collections.IEnumerator Start()
	{
		if (m_played)
		{
			DisableAll();
			EnableAll();
			yield break;
		}
		while (!GameConfig.instance.isInited)
		{
			yield return null;
		}
		HClientManager.instance.Init();
		HTimeManager.instance.Init();
		// The SDK is polled every 0.2 seconds and its further setup runs only once the native side
		// reports ready.
		while (!HSDKManager.IsNativeInited())
		{
			yield return new WaitForSeconds(0.2f);
		}
		HSDKManager.InitBuglySDK();
		StartCoroutine(_LoadResourceAddtionalOther());
		// For this channel no profile is loaded here; LoadUserProfileGotoMap loads it after login.
		if (GameConfig.instance.channel == Channel.tencent_jp)
		{
			HSDKManager.snsSDK.ShowTencentFloatAdView(102);
		}
		else
		{
			yield return StartCoroutine(_LoadUserProfile());
		}
		while (!_isResourceAddtionalOtherLoaded)
		{
			yield return new WaitForSeconds(0.1f);
		}
		DisableAll();
		EnableAll();
		m_played = true;
		HSDKManager.DlogLoadingCompleted((int)Time.realtimeSinceStartup);
		_CheckGoToMap();
	}

	/// <summary>
	/// A null profile only marks the connection as failed; the follow-up requests still run. The
	/// reported result is true only if the profile loaded and the account is authenticated.
	/// </summary>
	private System.Collections.IEnumerator _LoadUserProfile()
	{
		ConnectionFeedbackManager.ShowFullscreenFeedback();
		yield return new WaitForSeconds(0.1f);
		bool connectionSuccess = true;
		bool waitingUserProfile = true;
		UserProfilePersistence.Instance.Load(delegate(UserProfile p_profile)
		{
			if (p_profile == null)
			{
				HDebug.Log("[SplashScreenManager] Profile not loaded properly!");
				connectionSuccess = false;
			}
			waitingUserProfile = false;
		});
		while (waitingUserProfile)
		{
			yield return new WaitForSeconds(0.1f);
		}
		HDebug.Log("[SplashScreenManager] User profile loaded.");
		HAccountManager.Instance.CacheUserDataToUserProfile();
		HAccountManager.Instance.CheckSubscription();
		HAccountManager.Instance.TryCommitUserVip();
		if (GameConfig.instance.channel == Channel.tencent_jp)
		{
			AudioManager.SetMusic(UserProfilePersistence.Instance.UserProfile.MusicOn);
			AudioManager.SetSFX(UserProfilePersistence.Instance.UserProfile.SFXOn);
		}
		ActivityManager.instance.SendGetNews();
		ActivityManager.instance.SendGetActivityList();
		ActivityManager.instance.SendGetActivityPopup();
		RandomGiftManager.Instance.LoginInitRandomGiftTime();
		ActivityManager.instance.SendGetChannelSwitchList();
		LadderManager.Instance.SendResetData();
		// The bonus-race check runs only for stored profiles whose version is below 4.
		if (UserProfilePersistence.Instance.UserProfile.UserProfileVersion < 4)
		{
			UnlockManager.Instance.CheckAndFixedBonusRaceInfo();
		}
		PlayerItemValidator.Validate();
		ConnectionFeedbackManager.ReportConnectionResult(connectionSuccess && HAccountManager.Instance.IsAuthenticated);
		yield return new WaitForSeconds(0.1f);
	}

	private System.Collections.IEnumerator _LoadResourceAddtionalOther()
	{
		// Loaded additively, so the splash scene stays open meanwhile.
		yield return SceneManager.LoadSceneAsync("Scenes/preload", LoadSceneMode.Additive);
		_isResourceAddtionalOtherLoaded = true;
	}

	public void ResourceDownloadComplete()
	{
		_isResourceDownloadComplete = true;
		_CheckGoToMap();
	}

	/// <summary>
	/// Does nothing until the download has finished and the splash has played. Other channels show
	/// the touch button and press it after 3 seconds. For the remaining channel, a stored 100 loads
	/// the profile and goes on, and a pending relogin id shows the login bar. A stored 101 or 102
	/// tries an SNS login, and any other value shows the login bar.
	/// </summary>
	private void _CheckGoToMap()
	{
		if (_isResourceDownloadComplete && m_played)
		{
			if (GameConfig.instance.channel != Channel.tencent_jp)
			{
				_btnTouchToStart.gameObject.SetActive(true);
				StartCoroutine(_AutoGoToMap());
				return;
			}
			int num = PlayerPrefs.GetInt("PREFS_SNS_AUTHENTICATED", 0);
			if (num == 100)
			{
				StartCoroutine(LoadUserProfileGotoMap());
				return;
			}
			if (!string.IsNullOrEmpty(HSDKManager.snsSDK.shouldReloginUserID))
			{
				_snsLoginBar.SetActive(true);
				return;
			}
			if (num == 102 || num == 101)
			{
				HSDKManager.snsSDK.SNSLogin(delegate(Dictionary<string, object> data)
				{
					if (data["STATUS"].ToString() == "OK")
					{
						StartCoroutine(LoadUserProfileGotoMap());
						return;
					}
					// The listed failures show a 3-second hint, show the login bar, delete all
					// PlayerPrefs and log out. Because the stored value is then gone, a later
					// check lands on the login bar. Any reason not listed does nothing.
					switch (data["REASON"].ToString())
					{
					case "TokenExpired":
					case "QuickLoginFailed":
					case "AuthFailed":
					case "Unknown":
						HHintPanel.Show(TextLocalization.Localize("sns_auth_error"), 3f);
						_snsLoginBar.SetActive(true);
						PlayerPrefs.DeleteAll();
						HSDKManager.snsSDK.Logout();
						break;
					case "NetError":
					case "QuickLoginNetError":
						HHintPanel.Show(TextLocalization.Localize("sns_net_error"), 3f);
						_snsLoginBar.SetActive(true);
						PlayerPrefs.DeleteAll();
						HSDKManager.snsSDK.Logout();
						break;
					}
				}, 103);
			}
			else
			{
				_snsLoginBar.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The profile is loaded before the exit animations, and the loading blocker is shown before
	/// the map scene load starts.
	/// </summary>
	public System.Collections.IEnumerator LoadUserProfileGotoMap()
	{
		yield return StartCoroutine(_LoadUserProfile());
		_logoAnimator.Play("logo_shine");
		_titleAnimator.Play("title_screen_exit");
		_loadingBlocker.SetActive(true);
		DoctorAudio.Play("sfx_ui_touchtostart");
		LoadingManager.LoadScene(EProjectScene.Map, 0.8f);
	}

	private System.Collections.IEnumerator _AutoGoToMap()
	{
		yield return new WaitForSeconds(3f);
		// The null check also covers a button destroyed while waiting, through Unity's overloaded
		// ==.
		if (_btnTouchToStart != null)
		{
			_btnTouchToStart.onClick.Invoke();
		}
	}

	private void EnableAll()
	{
		for (int i = 0; i < EnableList.Count; i++)
		{
			EnableList[i].SetActive(true);
		}
	}

	private void DisableAll()
	{
		for (int i = 0; i < DisableList.Count; i++)
		{
			DisableList[i].SetActive(false);
		}
	}

	/// <summary>
	/// Measures scaled game time: after Start(8) at time 2, HasTimedOut becomes true once Time.time
	/// reaches 10.
	/// </summary>
	private class TimeoutHelper
	{
		private float m_duration;

		private float m_startTime;

		public void Start(float p_duration)
		{
			m_duration = p_duration;
			m_startTime = Time.time;
		}

		public bool HasTimedOut()
		{
			return Time.time - m_startTime >= m_duration;
		}
	}
}
