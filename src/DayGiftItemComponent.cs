using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One day slot of the sign-in gift panel: the day, its first reward, and whether it is claimable
/// (status 1) or claimed (status 3).
/// </summary>
public class DayGiftItemComponent : MonoBehaviour
{
    [SerializeField]
    private Text m_day;

    [SerializeField]
    private Image m_icon;

    [SerializeField]
    private Text m_num;

    [SerializeField]
    private GameObject m_canGet;

    [SerializeField]
    private GameObject m_got;

    public void SetData(ActivityDetailData data)
    {
        m_day.text = string.Format(TextLocalization.Localize("day_gift_day"), data.day);
        List<AwardInfo> awards = CommonAwardManager.Instance.GetAwardInfos(data.resources);
        if (awards.Count > 0)
        {
            m_icon.sprite = awards[0].Icon;
            m_num.text = "x" + awards[0].Num;
        }
        m_canGet.SetActive(data.status == 1);
        m_got.SetActive(data.status == 3);
    }
}
