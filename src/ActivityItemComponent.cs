/*
 * Draws one entry in the activity list: name, icon and red-point badge come from ActivityData and
 * ActivityManager. Selecting an entry highlights it, tells ActivityManager which template is
 * selected, and starts a sliding panel. Update then animates the panel frame by frame until it
 * reaches its end position. UpdateActivityInfo must run before SetSelected or UpdateRedPoint,
 * because both read m_activityInfo.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class ActivityItemComponent : MonoBehaviour
{
    [SerializeField] private GameObject m_light_frame;
    [SerializeField] private GameObject m_redPoint;
    [SerializeField] private Text m_name;
    [SerializeField] private Image m_icon;
    [SerializeField] private Image m_imgBG;
    [SerializeField] private GameObject m_selectPanel;

    /// <summary>
    /// Set by SetSelected and cleared by Update once the panel reaches the end matching the current
    /// selection state.
    /// </summary>
    private bool m_moveFlag;
    /// <summary>
    /// Slide distance along local x: the panel rests at 0 when deselected and at this value when
    /// selected.
    /// </summary>
    private const int MOVE_DIS = 31;

    private ActivityData m_activityInfo;

    public ActivityData ActivityInfo
    {
        get { return m_activityInfo; }
    }

    private bool m_selected;

    public bool Selected
    {
        get { return m_selected; }
    }

    public void UpdateActivityInfo(ActivityData activityInfo)
    {
        m_activityInfo = activityInfo;
        // The name is looked up by template ID through ActivityManager, not read from the data
        // object itself.
        m_name.text = ActivityManager.instance.GetActivityName(m_activityInfo.templateId).ToString();
        m_icon.sprite = SpriteHelper.LoadSprite("activity",GetIconName());
        // Resizes the image to the loaded sprite, so icons of different sizes keep their own pixel
        // dimensions.
        m_icon.SetNativeSize();
        UpdateRedPoint();
    }

    public void SetSelected(bool isSelect)
    {
        m_selected = isSelect;
        m_light_frame.SetActive(m_selected);
        // Selected entries get full white; unselected ones are dimmed to 204 grey, applied to both
        // the name text and the icon.
        Color c = m_selected ? new Color32(255,255,255,255) : new Color32(204,204,204,255);
        m_name.color = c;
        m_icon.color = c;
        // Set on both select and deselect, so the panel slides out or back in each time.
        m_moveFlag = true;
        if (m_selected)
        {
            // Only selection is reported to the manager; the red point is refreshed afterwards so
            // the badge reflects the manager's state after the selection.
            ActivityManager.instance.SelectActivity(m_activityInfo.templateId);
            UpdateRedPoint();
		}
    }

    void Update()
    {
        if (m_moveFlag)
        {
            // Scaled so the full 31-unit slide takes 0.15 seconds at any frame rate. For example,
            // at 60 fps (deltaTime about 0.0167) each frame moves about 3.4 units, so it takes
            // about 9 frames.
            float dis = (Time.deltaTime / 0.15f) * MOVE_DIS;
            dis = m_selected ? dis : dis * -1;

            Vector3 tmp = m_selectPanel.transform.localPosition;
            // Clamping keeps the panel inside 0..MOVE_DIS even when a long frame would overshoot,
            // which is what lets the stop test below match exactly.
            tmp.x = Mathf.Clamp(tmp.x + dis, 0, MOVE_DIS);
            m_selectPanel.transform.localPosition = tmp;
            if ((m_selected && tmp.x >= MOVE_DIS)
                || (!m_selected && tmp.x <= 0))
            {
                m_moveFlag = false;
            }
        }
    }

    public void UpdateRedPoint()
    {
        m_redPoint.SetActive(m_activityInfo.HasRedPoint());
    }

    private string GetImgBgName()
    {
        string itemImgBg = string.Empty;
        if (m_activityInfo.templateId == 102)
        {
            itemImgBg = "BT_ACTIVITY_RED";
        }
        else
        {
            itemImgBg = "BT_ACTIVITY_BLUE";
        }

        return itemImgBg;
    }

    private string GetIconName()
    {
        string strIconName = string.Empty;

        // Unlisted template IDs fall through with string.Empty, which is passed unchanged to
        // LoadSprite. All five package and gift types share one gift icon.
        switch ((ActivityID) m_activityInfo.templateId)
        {
            case ActivityID.DayGift:
            {
                    strIconName = "ICON_ACTIVITY_CHECK";
                    break;
            }
            case ActivityID.FreeGift:
            case ActivityID.FirstPackage:
            case ActivityID.FuryPackage:
            case ActivityID.WorthPackage:
            case ActivityID.RoyalPackage:
            {
                    strIconName = "ICON_ACTIVITY_GIFT";
                    break;
            }
            case ActivityID.ChargeRebate:
            {
                    strIconName = "ICON_ACTIVITY_PROFIT_RETURN";
                    break;
            }
            case ActivityID.TreasureHunt:
            {
                    strIconName = "ICON_ACTIVITY_TREASURE";
                    break;
            }
            case ActivityID.InviteGiveCar:
            {
                    strIconName = "ICON_ACTIVITY_SHARE";
                    break;
            }
            case ActivityID.CoinPackage:
            {
                    strIconName = "ICON_ACTIVITY_COIN";
                    break;
            }
            case ActivityID.RelivePackage:
            {
                    strIconName = "ICON_ACTIVITY_RELIVE";
                    break;
            }
            case ActivityID.DiamondPackage:
            {
                    strIconName = "ICON_ACTIVITY_DIAMOND";
                    break;
            }
            case ActivityID.TurnTable:
            {
                strIconName = "TURNTABLE_ICON";
                break;
            }
        }
        
        return strIconName;
    }
}
