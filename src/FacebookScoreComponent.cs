using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One leaderboard row of the results screen: position, player, time, avatar.
/// </summary>
public class FacebookScoreComponent : MonoBehaviour
{
    public RawImage m_imgPicture;

    [SerializeField]
    private Text m_txtPosition;
    [SerializeField]
    private Text m_txtName;
    [SerializeField]
    private Text m_txtTime;
    [SerializeField]
    private GameObject m_vipIcon;

    /// <summary>
    /// A position of 0 is a player outside the ranks ("-"); the time is minutes'seconds''hundredths,
    /// e.g. 83.45 s gives 1'23''45.
    /// </summary>
    public void SetScoreComponent(FacebookScoreTransport p_transport, bool p_setAvatar = false)
    {
        m_txtPosition.text = p_transport.Position > 0 ? p_transport.Position.ToString() : "-";
        m_txtName.text = p_transport.PlayerName;
        TimeSpan t = TimeSpan.FromSeconds(p_transport.Score);
        m_txtTime.text = string.Format("{0}'{1:00}''{2:00}", (int)t.TotalMinutes, t.Seconds, t.Milliseconds / 10);
        m_vipIcon.SetActive(p_transport.IsVip > 0);
        if (p_setAvatar)
        {
            SpriteHelper.SetPhoto(m_imgPicture, p_transport.PlayerTexture, true);
        }
    }
}
