/*
 * Checks HCallbackHelper for timeouts twice a second and forwards single-string messages to the
 * callback helper and the SNS handlers.
 */
using UnityEngine;

public class HUnityCallbacks : MonoBehaviour{
    public const float CHECK_INTERVAL = 0.5f;

    private float _time = 0f;

    void Update()
    {
        _time += Time.deltaTime;
        if (_time > CHECK_INTERVAL)
        {
            // Subtracting keeps the remainder: 0.3 and then 0.3 more triggers a check at 0.6 and
            // carries 0.1 forward.
            _time -= CHECK_INTERVAL;
            HCallbackHelper.CheckTimeOut();
        }
    }

    void HandleCallbacks(string dataJson)
    {
        HCallbackHelper.HandleCallbacks(dataJson);
    }

    void HandleInvited(string playerId)
    {
        HSDKManager.OnInvited(playerId);
    }

    void HandleAccountChanged(string data)
    {
        HSDKManager.snsSDK.HandleAccountChanged(data);
    }

    void HandleSnsLogin(string data)
    {
        HSDKManager.snsSDK.HandleSnsLogin(data);
    }
}
