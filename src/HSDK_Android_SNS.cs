/*
 * Bridges account logins to the Android activity. Login calls register a BFCallback with
 * HCallbackHelper and invoke Java methods on the activity, while results and account-change
 * notices come back as JSON strings through HandleSnsLogin and HandleAccountChanged. Init must run
 * first, since every other call uses the cached activity. Only one SNS login message id is held,
 * so a later SNSLogin replaces the earlier one. A cancelled WeChat or QQ link is remembered and
 * replayed by CheckPay.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class HSDK_Android_SNS {
    private AndroidJavaObject currentActivity;
    public bool isSNSAccountChanaged = false;
    public int currentLoginType = 0;
	public int startLoginType = 0;
	public string shouldReloginUserID = null;

    private string _snsLoginMsgID;
    private int _loseLinkType = 0;
    public void Init() {
        if(currentActivity != null)
            return;
		AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
	}

	public void GuestLogin(BFCallback callback) {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Both branches call the same Java method with the message id; only the second
            // argument to HCallbackHelper differs, 1 when offline and 7 otherwise.
            string msgId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 1);
            currentActivity.Call("GuestLogin", new object[] {msgId});
        }
        else
        {
            string msgId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 7);
            currentActivity.Call("GuestLogin", new object[] {msgId});
        }        
	}

    public void SNSLogin(BFCallback callback, int loginType)
    {
        
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            // The message id is kept in a field instead of being passed to Java; HandleSnsLogin
            // finds the callback through it, and only the login type goes to the activity.
            _snsLoginMsgID = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 5);
            currentActivity.Call("SnsLogin", new object[] { loginType });
        }
        else
        {
            _snsLoginMsgID = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 30);
            currentActivity.Call("SnsLogin", new object[] { loginType });
        }

    }

	public void Logout() {
		currentActivity.Call("Logout", new object[] {});
	}

	public void RestartGame() {
		currentActivity.Call("Restart", new object[] {});
	}

	public void GetSnsUserInfo(BFCallback callback) {
		string msgId = HCallbackHelper.AddCallbackObjectToCallbackDictionary(callback, 0);
		currentActivity.Call("GetSnsUserInfo", new object[] {msgId});
	}

    public void HandleAccountChanged(string data) 
    {
        // Both keys must be present and hold integers; a missing key throws from the dictionary
        // indexer.
        Dictionary<string, int> p = LitJson.JsonMapper.ToObject<Dictionary<string, int>>(data);
		isSNSAccountChanaged = true;
		currentLoginType = p["pre_login_platform"];
		startLoginType = p["login_platform"];
    }

    public void ShowTencentFloatAdView(int type) {
        currentActivity.Call("ShowTencentFloatAdView", new object[]{type});
    }

    public void HandleSnsLogin(string json) {
        var data = JsonReader.Deserialize<Dictionary<string, object>>(json);
        if (data["STATUS"].ToString() == "OK")
        {
            _HandleSnsLogin(data);
        }
        else
        {
            // Most failure reasons are delivered to the waiting callback the same way as a
            // success, so callers must inspect STATUS themselves.
            switch (data["REASON"].ToString())
            {
                case "TokenExpired":
                case "NetError":
                case "QuickLoginNetError":
                case "QuickLoginFailed":
                case "AuthFailed":
                case "Cancel":
                case "Unknown":
                    _HandleSnsLogin(data);
                    break;
                // Here the callback is not invoked and its id stays pending; accepting the modal
                // records the current user id for relogin and loads the title scene.
                case "LoginStatusExpired":
                ModalManager.AddModal(TextLocalization.Localize("user_profile_conflict_title"), TextLocalization.Localize("sns_login_status_expired"), () => {
                        shouldReloginUserID = HAccountManager.Instance.UserId;
                        LoadingManager.LoadScene(EProjectScene.Title);
                    });
                    break;
                case "CancelWeChatLink":
                    // CheckPay later passes these values to SNSLogin as the login type.
                    _loseLinkType = 101;
                    break;
                case "CancelQQLink":
                    _loseLinkType = 102;
                    break;
                default:
                    break;
            }
        }
    }

    public bool CheckPay()
    {
        // Nothing in this class resets _loseLinkType, so after a link cancel each call starts
        // another SNS login with that type and returns false.
        if(_loseLinkType == 0)
        {
            return true;
        }
        else
        {
            SNSLogin(new BFCallback((data) =>
                {
                    HDebug.LogError("授权调起：" + data["STATUS"].ToString());
                }), _loseLinkType);
            return false;
        }
    }

    private void _HandleSnsLogin(Dictionary<string, object> data) {
        // If no callback is registered under the stored id, the result is dropped and the id is
        // left unchanged.
        BFCallback callbackObject = HCallbackHelper.GetCallbackObjectFromCallbackDictionary(_snsLoginMsgID);
        if (callbackObject != null) 
        {
            callbackObject(data);
            HCallbackHelper.RemoveCallbackObjectFromCallbackDictionary(_snsLoginMsgID);
            _snsLoginMsgID = null;
        }
    }
}
