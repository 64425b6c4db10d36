using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One leaderboard row of the results screen: position, player, time, avatar.
/// </summary>
public class FacebookScoreComponent : MonoBehaviour
{
    public RawImage m_imgPicture;

    public void SetScoreComponent(FacebookScoreTransport p_transport, bool p_setAvatar = false)
    {
        throw new NotImplementedException();
    }
}
