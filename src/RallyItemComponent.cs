using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One rally card of the rally selection view: name, icon, fee, progress of a bought run and the players
/// online. Its Toggle (the "button_locked" child's while the rally is locked) selects it in the view.
/// </summary>
public class RallyItemComponent : MonoBehaviour
{
    [SerializeField] private Text m_txtRallyName;
    [SerializeField] private RawImage m_icon;
    [SerializeField] private Text m_entryFee;
    [SerializeField] private Text m_txtProgress;
    [SerializeField] private Text m_online;
    [SerializeField] private GameObject m_lockedButton;

    private RallyConfig m_config;
    private Transform m_owner;
    private int m_index;

    public void SetRallyInfo(RallyConfig p_config, Transform p_owner, int p_index)
    {
        m_config = p_config;
        m_owner = p_owner;
        m_index = p_index;

        m_txtRallyName.text = p_config.RallyName;
        m_icon.texture = Resourcer.LoadTexture("UITexture/" + p_config.Icon);
        m_entryFee.text = (p_config.EntryDiamonds > 0 ? p_config.EntryDiamonds : p_config.EntryCoins).ToString();

        // The progress counts finished races of a bought run, e.g. "1/3"; nothing shows before buying.
        RallyInfoDown info = RallyManager.Instance.GetRallyInfo(p_config.RallyId);
        bool bought = info != null && info.buyState;
        m_txtProgress.gameObject.SetActive(bought);
        if (bought)
        {
            m_txtProgress.text = RallyManager.Instance.GetFinishedRaceCount(p_config.RallyId) + "/" + info.raceNum;
        }

        bool unlocked = RallyManager.Instance.CheckRallyUnlock(p_config.RallyId);
        m_lockedButton.SetActive(!unlocked);
        Toggle toggle = unlocked ? GetComponent<Toggle>() : m_lockedButton.GetComponent<Toggle>();
        toggle.onValueChanged.RemoveListener(OnToggle);
        toggle.onValueChanged.AddListener(OnToggle);

        RallyManager.Instance.OnRallyOnlineUserChange -= RefreshOnline;
        RallyManager.Instance.OnRallyOnlineUserChange += RefreshOnline;
    }

    /// <summary>
    /// Selecting a card makes its rally the one the next and entry buttons act on.
    /// </summary>
    private void OnToggle(bool isOn)
    {
        if (!isOn)
        {
            return;
        }
        StaticData.RallyId = m_config.RallyId;
        m_owner.GetComponent<RallySelectionView>().ToggleRally(m_config.RallyId, m_index);
    }

    private void RefreshOnline(RallyOnlineUser[] onlineUsers)
    {
        int onlineCount = 0;
        for (int i = 0; i < onlineUsers.Length; i++)
        {
            if (onlineUsers[i].rallyId == m_config.RallyId)
            {
                onlineCount = onlineUsers[i].onlineUser;
                break;
            }
        }
        m_online.text = onlineCount.ToString();
    }

    private void OnDestroy()
    {
        RallyManager.Instance.OnRallyOnlineUserChange -= RefreshOnline;
    }
}
