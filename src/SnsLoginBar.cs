/*
 * Runs the login choices on the splash screen: each SNS button passes a type code to one shared
 * handler that calls the SDK login and, on success, builds a UserData and then either restarts the
 * game or loads the profile and map through SplashScreenManager. Guest login skips the SDK and
 * only stores the guest code before loading. The _isWait flag blocks a second login request while
 * one is in progress.
 */
using UnityEngine;

public class SnsLoginBar : MonoBehaviour {

    [SerializeField]
    private SplashScreenManager _splashScreenManager;

    /// <summary>
    /// Set before any login starts and cleared only when the SDK reports a failure, so a second tap
    /// during or after a successful login is ignored.
    /// </summary>
    private bool _isWait = false;

    public void QQLogin()
    {
        _DoSnsLogin(102);
    }

    public void WeChatLogin()
    {
        _DoSnsLogin(101);
    }

    // type: GUEST = 100, WECHAT = 101, QQ = 102
    void _DoSnsLogin(int type)
    {
        if (_isWait)
            return;
        _isWait = true;
        HSDKManager.snsSDK.SNSLogin((data) => {
            if (data["STATUS"].ToString() == "OK") {
                UserData userData = new UserData();
                userData.userId = data["ID"].ToString();
                userData.nickname = data["NAME"].ToString();
                userData.openId = data["DATA"].ToString();

                // 是不是relogin
                if (!string.IsNullOrEmpty(HSDKManager.snsSDK.shouldReloginUserID) && HSDKManager.snsSDK.shouldReloginUserID != userData.userId) {
                    // userid不一致，重启游戏，重新走登陆流程，
                    var ver = PlayerPrefs.GetInt("CacheVersionCode", 0);
                    // A relogin is pending for a different user id, so all prefs are wiped. The
                    // cached version code is read first and written back, and the new login type
                    // is stored before the restart.
                    PlayerPrefs.DeleteAll();
                    PlayerPrefs.Save();
                    PlayerPrefs.SetInt("CacheVersionCode", ver);
                    PlayerPrefs.SetInt("PREFS_SNS_AUTHENTICATED", type);

                    HAccountManager.Instance.InitSnsUserData(userData);

                    HSDKManager.snsSDK.RestartGame();
                }
                else {
                    // This is the same user or no relogin is pending. Clearing the pending id
                    // stops a later login from treating this account as a mismatch.
                    HSDKManager.snsSDK.shouldReloginUserID = null;
                    PlayerPrefs.SetInt("PREFS_SNS_AUTHENTICATED", type);

                    HAccountManager.Instance.InitSnsUserData(userData);
                    StartCoroutine(_splashScreenManager.LoadUserProfileGotoMap());
                }
            } else {
                _isWait = false;
                switch(data["REASON"].ToString()) {
                case "TokenExpired":
                case "QuickLoginFailed":
                case "AuthFailed":
                case "Unknown":
                    HHintPanel.Show(TextLocalization.Localize("sns_auth_error"));
                    break;
                case "NetError":
                case "QuickLoginNetError":
                    HHintPanel.Show(TextLocalization.Localize("sns_net_error"));
                    break;
                case "Cancel":
                    break;
                }
            }
        }, type);
    }

    public void GuestLogin()
    {
        if (_isWait)
            return;
        _isWait = true;
        PlayerPrefs.SetInt("PREFS_SNS_AUTHENTICATED", 100);
        PlayerPrefs.Save();
        StartCoroutine(_splashScreenManager.LoadUserProfileGotoMap());
    }
}
