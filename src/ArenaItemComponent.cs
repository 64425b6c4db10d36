/*
 * Fills one arena card: entry fee, top reward, online count, the player's rank, the lock state and
 * a countdown to the next free entry. Data comes from the RallyConfig passed in and from
 * ArenaManager's server info. SetRallyInfo must run first, because the click handler, the
 * countdown and SetSelectStatus all read m_config. Selecting a card writes the rally and its first
 * race into StaticData. The parent ArenaSelectionView then handles the "next" button through
 * OnNextButtonClicked.
 */
using System;
using com.branevia.retroracers.model.item.game.race;
using UnityEngine;
using com.branevia.retroracers.model.item;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class ArenaItemComponent : MonoBehaviour
{
    [SerializeField] private Image m_titleLeft;
    [SerializeField] private Image m_titleRight;
    [SerializeField] private Image m_titleMiddle;
    [SerializeField] private Text m_txtRallyName;
    [SerializeField] private Image m_entryFeeIcon;
    [SerializeField] private Text m_entryFee;
    [SerializeField] private Text m_online;
    [SerializeField] private Image m_awardIcon;
    [SerializeField] private Text m_awardCount;
    [SerializeField] private Text m_rankTxt;
    [SerializeField] private Image m_rankBg;
    [SerializeField] private Text m_rankBarTitle;
    /// <summary>
    /// Rank background tints: blue once the player has started this arena, grey otherwise or when
    /// no server info exists.
    /// </summary>
    [SerializeField] private Color m_blueColor, m_grayColor;
    [SerializeField] private GameObject m_rankButton;
    [SerializeField] private GameObject m_noScore;
    [SerializeField] private RawImage m_icon;
    [SerializeField] private Text m_txtFreeTime;//下一个免费时间
    [SerializeField] private GameObject m_rallyDouble;//多倍奖励标志
    [SerializeField] private Text m_doubleContent;//多倍奖励内容
    [SerializeField] private GameObject m_buleBorder;
    [SerializeField] private GameObject m_nextGo;
    [SerializeField] private GameObject m_lockPanel;
    RallyConfig m_config;
    private bool m_unlocked;

    private Transform m_weekRankTf;
    private Transform m_parentView;

    bool m_init = false;
    int m_index;



    /// <summary>
    /// p_parentView must carry an ArenaSelectionView, which the next button forwards to. The rank
    /// bar is shown only when RaceManager allows arena ranks.
    /// </summary>
    public void SetRallyInfo(RallyConfig p_config, Transform p_weekRank, Transform p_parentView,int p_index)
    {

        m_rankBg.transform.parent.gameObject.SetActive(RaceManager.instance.IsShowArenaRank());
        m_index = p_index;
        m_config = p_config;
        m_weekRankTf = p_weekRank;
        m_parentView = p_parentView;

        m_icon.texture = Resourcer.LoadTexture("UITexture/" + p_config.Icon);

        // Diamond fees take priority: the coin fee is shown only when EntryDiamonds is zero or
        // less. The reward below follows the same rule with MaxDiamonds.
        if (p_config.EntryDiamonds > 0)
        {
            m_entryFeeIcon.sprite = SpriteHelper.GetDiamondSprite();
            m_entryFee.text = m_config.EntryDiamonds.ToString();
		}
        else
        {
            m_entryFeeIcon.sprite = SpriteHelper.GetCoinSprite();
            m_entryFee.text = m_config.EntryCoins.ToString();
        }


        if (p_config.MaxDiamonds >0)
        {
            m_awardIcon.sprite = SpriteHelper.LoadSprite("common","ICON_RALLY_REWARD_DIAMONDS");
            m_awardCount.text = p_config.MaxDiamonds.ToString();
        }
        else
        {
			m_awardIcon.sprite = SpriteHelper.LoadSprite("common", "ICON_RALLY_REWARD_COINS");
			 m_awardCount.text = m_config.MaxCoins.ToString();
		}
		


        bool mRallyStarted = ArenaManager.Instance.IsStartArena(p_config.RallyId);
        ArenaOnlineDown serverRallyInfo = ArenaManager.Instance.GetServerArenaInfo(p_config.RallyId);
        m_rankTxt.supportRichText = true;
        if (null != serverRallyInfo)
        {
            m_online.text = serverRallyInfo.onlineUser.ToString();
            if (mRallyStarted)
            {
                // Only ranks 1 to 100 are printed. A rank of 0, a negative rank or anything past
                // 100 shows the localized "no position" text, in the same cyan.
                if (serverRallyInfo.myRank > 0 && serverRallyInfo.myRank <= 100)
                {
                    m_rankTxt.text = "<color=#54E2F6FF>" + serverRallyInfo.myRank + "</color>";
                }
                else
                {
                    m_rankTxt.text = "<color=#54E2F6FF>" + TextLocalization.Localize("rally_rank_no_pos") + "</color>";
                }
                m_rankBg.color = m_blueColor;
                m_rankBarTitle.gameObject.SetActive(true);
            }
            else
            {
                m_rankTxt.text = TextLocalization.Localize("rally_on_score");
                m_rankBg.color = m_grayColor;
                m_rankBarTitle.gameObject.SetActive(false);
            }
        }
        else
        {
            m_rankTxt.text = TextLocalization.Localize("rally_on_score");
            m_online.text = "0";
            m_rankBg.color = m_grayColor;
            m_rankBarTitle.gameObject.SetActive(false);
        }
        m_txtRallyName.text = p_config.RallyName;

        // Locked arenas darken the title images, grey the name and show the lock panel. The next
        // button also ignores clicks while the arena is locked.
        if (ArenaManager.Instance.CheckArenaUnlock(m_config.RallyId))
        {
            m_titleLeft.color = Color.white;
            m_titleMiddle.color = Color.white;
            m_titleRight.color = Color.white;
            m_txtRallyName.color = Color.white;
            m_lockPanel.SetActive(false);
        }
        else
        {
            m_titleLeft.color = Color.black;
            m_titleMiddle.color = Color.black;
            m_titleRight.color = Color.black;
            m_txtRallyName.color = new Color32(200, 200, 200, 255);
            m_lockPanel.SetActive(true);
        }

		//免费竞标赛下一次免费时间计时
	
		InvokeRepeating("RefreshFreeTime", 0.5f,1.0f);
	}

    void Start()
    {
        // The next button also registers Drag and EndDrag, so drag gestures starting on it are
        // still received through this listener.
        UIEventListener.Get(m_nextGo).onClick = OnNextButtonClicked;
		UIEventListener.Get(m_nextGo).AddEventID(EventTriggerType.Drag);
		UIEventListener.Get(m_nextGo).AddEventID(EventTriggerType.EndDrag);
	}

	void RefreshFreeTime()
	{
		// Re-run every second by InvokeRepeating. Once the remaining time reaches zero, the
		// free-entry label is shown and the repeating call stops itself.
		long second  = ArenaManager.Instance.GetFreeTimeSeconds(m_config.RallyId);

		
		if (second <= 0)
		{
			m_txtFreeTime.text = TextLocalization.Localize("arena_free_title");
			CancelInvoke("RefreshFreeTime");
		}
		else
		{

			TimeSpan ts = TimeSpan.FromSeconds(second);
			// The format drops leading zero units. For example, 3725 s gives "1:02:05", 125 s
			// gives "2:05", and 45 s gives "45".
			if(ts.Hours >0)
			{
				m_txtFreeTime.text  = string.Format("{0}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
			}else if(ts.Minutes > 0)
			{
				m_txtFreeTime.text  = string.Format("{0}:{1:00}", ts.Minutes, ts.Seconds);
			}
			else
			{
				m_txtFreeTime.text  = string.Format("{0}", ts.Seconds);
			}

		}

	}

    private void OnNextButtonClicked(GameObject go)
    {
        if (!ArenaManager.Instance.CheckArenaUnlock(m_config.RallyId))
        {
            return;
        }

        m_parentView.GetComponent<ArenaSelectionView>().OnNextButtonClicked(gameObject);
    }

    void RefreshOnlieCount(RallyOnlineUser[] onlineUsers)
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
    }

    /// <summary>
    /// Defaults to deselected. Selecting requires RacesIntIds to contain at least one entry,
    /// because the first race is looked up by index 0.
    /// </summary>
    public void SetSelectStatus(bool selected = false)
    {
        m_buleBorder.SetActive(selected);
        m_nextGo.gameObject.SetActive(selected);

        if (selected)
        {
            StaticData.RaceType = RaceType.Arena;
            StaticData.RallyId = m_config.RallyId;
            // The race string ID is resolved through ArenaManager from the first integer race ID,
            // then fetched from GameItemContainer as a Race.
            StaticData.Race = GameItemContainer.Instance.GetGameItem<Race>(ArenaManager.Instance.GetRallyRaceStrId(m_config.RacesIntIds[0]));
            StaticData.RallyRaceId = m_config.RacesIntIds[0];
        }
    }

    private void OnRankButton(GameObject go)
    {
        RallyManager.Instance.SendGetRallyRank(m_config.RallyId, ShowWeekRank);
    }

    private void ShowWeekRank(RankInfo rankInfo)
    {
        m_parentView.GetComponent<RallySelectionView>().ShowWeekRank(rankInfo, m_config.RallyId);
    }

    void OnDestroy()
    {
    }

    void OnDisable()
    {
        // Stops the countdown when the card is disabled. A later SetRallyInfo call starts it
        // again.
        CancelInvoke("RefreshFreeTime");
    }
}
