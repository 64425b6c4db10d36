/*
 * Drives the post-race results panel. Other code fills in the title, experience, coins, score and
 * buttons through setters, and enabling the panel plays a staged reveal. The reveal is a chain of
 * callbacks: the position element finishes, then an animator trigger and a half-second wait start
 * the tokens element, then the fuel element. After those come the total-score animation, an
 * optional one-time tutorial, the random-gift sequence and the end-of-results prompts. Skip
 * methods cut the chain short by stopping coroutines and jumping ahead, using the per-stage played
 * flags. Non-rally races also get a package pop-up button, and normal races with ranking get a
 * leaderboard built from a server reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardsComponent : MonoBehaviour
{
    /// <summary>
    /// Raised through UpdatePlayerTokens, which AnimationStep4 invokes 0.8 seconds after the
    /// "step4" trigger.
    /// </summary>
    public System.Action OnUpdatePlayerScore;
    [SerializeField]
	private Text m_txtTitle;
	[SerializeField]
	private PositionRewardsElement m_positionElement;
	[SerializeField]
	private RewardsElement m_tokensElement;
	[SerializeField]
	private RewardsElement m_fuelElement;
	[SerializeField]
	private Text m_txtCoinPlus;
	[SerializeField]
	private Text m_txtTotalScore;
	[SerializeField]
	private GameObject m_normalScoreCoin;
	[SerializeField]
	private GameObject m_proScoreCoin;
	[SerializeField]
	private Image m_totalScoreBackground;
	[SerializeField]
	private Image m_exp_coinBackground;
	[SerializeField]
	private Image m_positionBackground;
	[SerializeField]
	private Image m_trackCoinBackground;
	[SerializeField]
	private Color m_normalScoreColor;
	[SerializeField]
	private Color m_proScoreColor;
	[SerializeField]
	private Color m_exp_coin_color_blue;
	[SerializeField]
	private GameObject m_goNewScore;
	[SerializeField]
	private GameObject m_goNewScore2;
	[SerializeField]
	private Animator m_animator;
	[SerializeField]
	private float m_secondsToFillPosition = 1f;
	[SerializeField]
	private float m_secondsToFillCoins = 1f;
	[SerializeField]
	private float m_secondsToFillFuel = 1f;
	[SerializeField]
	private float m_secondsToScore_total = 1f;
	[SerializeField]
	private GameObject m_animationSkipper;
	[SerializeField]
	private GameObject m_vedioButton;
	[SerializeField]
	private GameObject m_backButton;
	[SerializeField]
	private GameObject m_backToCarButton;
	[SerializeField]
	private GameObject m_backToUpgradesButton;
	[SerializeField]
	private GameObject m_nextButton;
	[SerializeField]
	private GameObject m_rallyAwardButton;
	[SerializeField]
	private GameObject m_middleButtons;
	[SerializeField]
	private RallyScoreRankView m_rallyScoreRankView;
	[SerializeField]
	private DoctorAudioPlayer m_audioPlayer;
	[SerializeField]
	private Text m_text_exp;
	[SerializeField]
	private Text m_text_coin;
	[SerializeField]
	private GameObject m_button_awards_detail;
	[SerializeField]
	private GameObject m_unlock_city;
	[SerializeField]
	private Animation m_totalScoreAnim;
	[SerializeField]
	private Animation m_bottomAnim;
	[SerializeField]
	private Transform m_rankRewardPanel;

	[SerializeField]
	private Transform m_giftPos;
	[SerializeField]
	private GameObject m_giftParent;
	[SerializeField]
	private GameObject m_giftAwardEffect;

	/// <summary>
	/// Created lazily by CreateGift and reused across gift sequences; m_giftOpenEffect is loaded as
	/// its child at the same time.
	/// </summary>
	private GameObject m_giftGo;
	private GameObject m_giftOpenEffect;

	[SerializeField]
	private VerticalLayoutGroup m_transformConnected;

	[SerializeField]
	private FacebookScoreComponent m_connectedComponent;

	[SerializeField]
	private Text m_NetErrorTip;

	[SerializeField]
	private Text m_rankTitle;

	[SerializeField]
	private GameObject m_flag;

    [SerializeField]
    private RawImage m_popUp_rawImage;

    /// <summary>
    /// Box the pop-up icon is fitted into by SpriteHelper.GetImageFitRate, so icons of any aspect
    /// ratio stay within it.
    /// </summary>
    [SerializeField]
    private Vector2 m_popUp_rawImage_size = new Vector2(150, 150);

    /// <summary>
    /// The clickable parent of m_popUp_rawImage, resolved in OnEnable; its own parent is the
    /// container that gets shown or hidden.
    /// </summary>
    private GameObject m_popUp_button;

    /// <summary>
    /// Avatar targets and their URLs, kept in matching order so OnEnable can start loading them if
    /// the leaderboard arrived while the panel was inactive.
    /// </summary>
    private List<RawImage> rankImgs = new List<RawImage>();
    private List<string> rankImgUrls = new List<string>();

    public bool HasPlayedAnimation { get { return m_animationPlayed; } }

    private PackagePopupInfo m_packagePopupInfo;

	private bool m_hasProScore;

    /// <summary>
    /// Set once the whole reveal, including gifts and prompts, has finished; OnEnable then jumps
    /// straight to the final state instead of replaying it.
    /// </summary>
    private bool m_animationPlayed;

	/// <summary>
	/// These three flags record which stages of the reveal have completed, letting
	/// OnPartialSkipAnimation skip only the stage in progress.
	/// </summary>
	private bool m_positionPlayed;

	private bool m_coinsPlayed;

	private bool m_fuelPlayed;

	private int m_position;

    /// <summary>
    /// True after the avatars have been set, so re-enabling the panel does not load them again.
    /// </summary>
    bool finishSetImg = false;

    private void Start()
    {
        // Only normal races use the rank reward panel that this scale targets.
        if (StaticData.RaceType == RaceType.Normal)
        {       
            CalculatePanelScale();
        }
    }

    public void OnEnable()
	{
        if(StaticData.RaceType != RaceType.Rally)
        {
            // Rally results have no package pop-up, so this setup and the matching unsubscribe in
            // OnDisable are skipped for them.
            m_popUp_button = m_popUp_rawImage.transform.parent.gameObject;

            UIEventListener.Get(m_popUp_button).onClick += OnPopUpButtonClick;
            // The container stays hidden until the icon has loaded in OnLoadPopUpIconFinish.
            m_popUp_button.transform.parent.gameObject.SetActive(false);

            CheckPackagePopUpInfo();
        }

        // Handlers are added here and removed in OnDisable, so each enable adds them exactly once
        // as long as the two stay paired.
        UIEventListener.Get(m_button_awards_detail).onClick += ShowAwardsDetail;
        UIEventListener.Get(m_vedioButton).onClick += OnVedioButtonClinck;
        
        // On a later enable the animator is sent to its total state and the elements snap to their
        // end values; because m_animationPlayed is true, OnSkipAnimation does not restart the
        // total-score sequence.
        if (m_animationPlayed)
        {
            m_animator.SetTrigger("total");
            OnSkipAnimation();
        }
        else
        {            
            StartAnimation();
        }
		if(m_giftParent != null)
		{
			m_giftParent.SetActive(false);
		}

		// The double-coin button stays hidden until CheckDoubleButton runs at the end of
		// OnAnimationsFinish.
		m_vedioButton.transform.parent.gameObject.SetActive(false);
        
		SetUnlockTextActive(RaceManager.instance.HasUnlockCity());

        // Covers leaderboard data that arrived while the panel was inactive, when SetPVERank
        // stored the images and URLs without loading them.
        if(rankImgs.Count > 0 && !finishSetImg)
        {
            SpriteHelper.SetAvatars(rankImgs, rankImgUrls, this, (success) =>
            {
                finishSetImg = true;
            });
        }        

    }

    private void CalculatePanelScale()
    {
        if (RRApplication.Instance != null && RRApplication.Instance.UI.IngameUITransform != null && m_rankRewardPanel != null)
        {
            // ratio compares the screen aspect with 16:9, as width over height. For 1920x1080 it
            // is 17280/17280 = 1; for 2340x1080 it is 21060/17280 = 1.21875, so a wider screen
            // gives a larger panel.
            float ratio = ((float)Screen.width * 9.0f) / ((float)Screen.height * 16.0f);
            // Dividing by the in-game UI root's x scale cancels that parent's scaling, so the
            // panel's final size depends on the aspect ratio.
            m_rankRewardPanel.transform.localScale = Vector3.one * (0.009259259f * ratio / RRApplication.Instance.UI.IngameUITransform.localScale.x); // 0.009259259f = 0.1f / 10.8f
        }
    }

    private void OnDisable()
	{
        UIEventListener.Get(m_button_awards_detail).onClick -= ShowAwardsDetail;
        UIEventListener.Get(m_vedioButton).onClick -= OnVedioButtonClinck;
        if (StaticData.RaceType != RaceType.Rally)
        {
            UIEventListener.Get(m_popUp_button).onClick -= OnPopUpButtonClick;
        }
    }

    private void CheckPackagePopUpInfo()
    {
        // Null when nothing is configured for this place; the pop-up container then stays hidden.
        m_packagePopupInfo = ActivityManager.instance.GetPopupButtonInfo(PackagePopupPlace.NormalEnd);
        if (m_packagePopupInfo != null)
        {
            // The icon URL is the activity picture base URL followed by the info's GiftBagIcon;
            // the texture arrives in OnLoadPopUpIconFinish.
            SpriteHelper.LoadPhoto(
                        HDelegateReference.Build(new System.Action<Texture>(OnLoadPopUpIconFinish)),
                        HClientManager.URL_ACTIVITY_Picture + m_packagePopupInfo.GiftBagIcon
                    );
        }
    }

    /// <summary>
    /// Runs when the package pop-up closes. It restores the flag hidden by OnPopUpButtonClick and
    /// keeps the button only if the package can still be shown.
    /// </summary>
    private void OnShowPackagePopupViewFinish()
    {
        SetFlagActive(true);

        if (ActivityManager.instance.CheckPopupEnable(m_packagePopupInfo.GiftType))
        {            
            m_popUp_button.transform.parent.gameObject.SetActive(true);
        }
        else
        {            
            m_popUp_button.transform.parent.gameObject.SetActive(false);
        }
    }

    private void OnPopUpButtonClick(GameObject go)
    {
        SetFlagActive(false);
        ActivityManager.instance.ShowPackagePopupView(m_packagePopupInfo.GiftType, OnShowPackagePopupViewFinish);
    }

    private void OnLoadPopUpIconFinish(Texture texture)
    {
        if(m_popUp_rawImage != null && texture != null)
        {
            // A size that fits the texture inside m_popUp_rawImage_size while keeping its
            // proportions, as computed by SpriteHelper.
            var targetSizeRate = SpriteHelper.GetImageFitRate(m_popUp_rawImage_size, new Vector2(texture.width, texture.height));
            m_popUp_rawImage.GetComponent<RectTransform>().sizeDelta = targetSizeRate;

            m_popUp_rawImage.texture = texture;            
            m_popUp_button.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            // A missing image or texture leaves the pop-up button hidden rather than showing an
            // empty icon.
            m_popUp_button.transform.parent.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Runs only for normal races with ranking enabled. With no network it goes straight to the
	/// error state; otherwise it submits this race's time and fills the board when the reply
	/// reaches SetPVERank.
	/// </summary>
	public void SetPveRankInfo()
	{
        if(StaticData.RaceType == RaceType.Normal && RaceManager.instance.IsShowRank())
		{
			m_rankTitle.text = TextLocalization.Localize("world_rank_title");
			m_NetErrorTip.gameObject.SetActive(false);
			m_transformConnected.gameObject.SetActive(false);
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				SetPVERank(null,false);
			}
			else
			{
				int raceId = RaceManager.instance.GetIDByName(StaticData.Race.ItemId);
				// TotalTime is in seconds and the server receives milliseconds, so 83.456 s is
				// sent as 83456.
				int time = (int)(RRApplication.Instance.Game.PlayerCar.LapTimes.TotalTime * 1000);
				RaceManager.instance.SendCommitPVEData(raceId, time,HDelegateReference.Build(new System.Action<RankInfo,bool>(SetPVERank)));
			}
		}
	}

    public void SetFlagActive(bool isActive)
    {
        if(m_flag != null)
        {
            m_flag.SetActive(isActive);
        }
    }

	/// <summary>
	/// Builds the leaderboard from a rank reply. A failed request, a null reply or an empty list
	/// shows one of two localized tips and hides the board; otherwise each entry becomes a cloned
	/// row under m_transformConnected.
	/// </summary>
	private void SetPVERank(RankInfo p_rankInfo, bool isSuccess)
	{
        // The reply can arrive after the application object is gone, and nothing is touched in
        // that case.
        if(RRApplication.Instance == null)
        {
            return;
        }
		if(!isSuccess)
		{
			m_NetErrorTip.gameObject.SetActive(true);
            m_NetErrorTip.text = TextLocalization.Localize("pve_rank_error");
			m_transformConnected.gameObject.SetActive(false);
			return;
		}
		else
		{
			if(p_rankInfo != null)
			{
				if(p_rankInfo.rankList == null || p_rankInfo.rankList.Count == 0)
				{
					m_NetErrorTip.gameObject.SetActive(true);
                    m_NetErrorTip.text = TextLocalization.Localize("pve_rank_no_rank");
					m_transformConnected.gameObject.SetActive(false);
					return;
				}
				else
				{
					m_NetErrorTip.gameObject.SetActive(false);
					m_transformConnected.gameObject.SetActive(true);
				}
			}
			else
			{
				m_NetErrorTip.gameObject.SetActive(true);
				m_NetErrorTip.text = TextLocalization.Localize("pve_rank_no_rank");
				m_transformConnected.gameObject.SetActive(false);
				return;
			}
		}

		var resultList = new List<FacebookScoreTransport>();

		for(int i =0;i < p_rankInfo.rankList.Count; i++)
		{
			string userId = p_rankInfo.rankList[i].userId;
			string nickName = p_rankInfo.rankList[i].nickname;
			int rank = p_rankInfo.rankList[i].rank;
			// Server times are in milliseconds; dividing gives seconds for display, so 83456
			// becomes 83.456.
			double totalTime = p_rankInfo.rankList[i].totalTime / 1000d;
			if(userId == HAccountManager.Instance.UserId)
			{
				var playerRank = new FacebookScoreTransport(userId, nickName, rank, totalTime, p_rankInfo.rankList[i].avatar,p_rankInfo.rankList[i].IsVip);
				// The local player's row moves to the top: entries A (rank 1), player (rank 2) and
				// B (rank 3) are ordered player, A, B.
				resultList.Insert(0,playerRank);	
			}
			else
			{
				resultList.Add(new FacebookScoreTransport(userId, nickName, rank, totalTime, p_rankInfo.rankList[i].avatar,p_rankInfo.rankList[i].IsVip));
			}
		}

		//如果没有排名，加上自己
		if(p_rankInfo.myRank == 0)
		{
			string userId = HAccountManager.Instance.UserId;
			string nickName = HAccountManager.Instance.Nickname;
			int rank = p_rankInfo.myRank;
			int totalTime = (int)RRApplication.Instance.Game.PlayerCar.LapTimes.TotalTime;
            int isVip = (int)UserProfilePersistence.Instance.UserProfile.IsVip;
            var playerRank = new FacebookScoreTransport(userId, nickName, rank, totalTime, HAccountManager.Instance.Avatar, isVip);
			resultList.Insert(0,playerRank);	
		}

		// The template row stays hidden; only the clones made below are shown.
		m_connectedComponent.gameObject.SetActive(false);
        
        // The avatar lists are rebuilt to match the rows made from this reply, and finishSetImg is
        // reset so the images load again.
        rankImgs.Clear();
        rankImgUrls.Clear();
        finishSetImg = false;
        for (int i = 0; i < resultList.Count; i++)
		{
			var score = Instantiate(m_connectedComponent);
			score.SetScoreComponent(resultList[i]);
			TransformUtils.SetParent(score.transform, m_transformConnected.transform);
			
			score.gameObject.SetActive(true);

            rankImgs.Add(score.m_imgPicture);
            rankImgUrls.Add(resultList[i].PlayerTexture);
        }

        //设置排行榜头像
        if(this.gameObject.activeInHierarchy)
        {
            // Loading starts only while the panel is active; otherwise OnEnable starts it later
            // from the stored lists.
            SpriteHelper.SetAvatars(rankImgs, rankImgUrls, this, (success) =>
            {
                finishSetImg = true;
            });
        }        
    }

	private void ShowAwardsDetail(GameObject go)
	{
		HUIManager.Instance.ShowPanel("AwardsDetailPanel");
	}

	private void CheckDoubleButton()
	{
		// Offered only when double coins have not yet been claimed in this game and a rewarded
		// video for them is available.
		if(!RRApplication.Instance.Game.HasClickDoubleCoin && AdvertisementManager.instance.CanShowVideo(VideoIdentifier.DoubleCoin_NormalGame))
		{
			m_vedioButton.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			m_vedioButton.transform.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the button at once so it cannot be used twice while the video plays. The flag is
	/// hidden during the video and the reward panel and shown again whatever the outcome.
	/// </summary>
	private void OnVedioButtonClinck(GameObject go)
	{
		m_vedioButton.transform.parent.gameObject.SetActive(false);
        SetFlagActive(false);
        AdvertisementManager.instance.WatchVideo(VideoIdentifier.DoubleCoin_NormalGame, (suceess, reward)=>{
            if (suceess)
            {
                // AwardDoubleCoin returns the amount added, which is appended once the reward
                // panel closes. Coin text "200" with 200 added reads "200+200".
                int addCoin = RRApplication.Instance.Game.AwardDoubleCoin();
                HUIManager.Instance.ShowItemRewardsPanel( new FreeGiftResource{coin = addCoin}, 
                ()=>
                {
                    m_text_coin.text += "+"+addCoin;
                    SetFlagActive(true);
                });
            }
            else
            {
                SetFlagActive(true);
            }
        });
    }

	/// <summary>
	/// Sets the localized title. For normal races the title is wrapped in the "game_pass_detail"
	/// format when UnlockManager reports the race finished this time with this position, time and
	/// collision count.
	/// </summary>
	public void SetTitle(string p)
	{
		m_txtTitle.text = TextLocalization.Localize(p);
        GameManager gm = RRApplication.Instance.Game;
        if (StaticData.RaceType == RaceType.Normal)
        {
            if (UnlockManager.Instance.CheckRaceFinishedThisTime(StaticData.Race, gm.EndPlayerPosition, System.TimeSpan.FromSeconds(gm.PlayerCar.LapTimes.TotalTime).TotalSeconds, gm.PlayerCar.CarCollisionCount))
            {
                m_txtTitle.text = string.Format(TextLocalization.Localize("game_pass_detail"), m_txtTitle.text);
            }
        }
	}

	public void SetNewRecord(bool p_value)
	{
		m_goNewScore.SetActive(p_value);
		m_goNewScore2.SetActive(p_value);
	}

	public void SetUnlockTextActive(bool p_value)
	{
		m_unlock_city.SetActive(p_value);
	}

	public void SetCoinPlusValue(int p_value)
	{		
		m_txtCoinPlus.text = string.Empty;
	}
    /// <summary>
    /// Blue text marks a pro-score result. With raw 50 and extra 10 the text is the localized "exp"
    /// label followed by " 50+10"; with no extra it is " 50" only.
    /// </summary>
    public void SetExp(int p_rawExp, int p_extraExp, bool p_hasProScore)
    {        
        if (p_hasProScore)
        {
            m_text_exp.color = m_exp_coin_color_blue;
        }
        else
        {            
            m_text_exp.color = Color.white;
        }
        if (p_extraExp > 0)
        {
            m_text_exp.text = TextLocalization.Localize("exp") +  string.Format(" {0}+{1}", p_rawExp, p_extraExp);
        }
        else
        {
            m_text_exp.text = TextLocalization.Localize("exp") + string.Format(" {0}", p_rawExp);
        }
    }
    /// <summary>
    /// Same rule as SetExp but without a label: 300 and 60 show "300+60", while 300 and 0 show
    /// "300".
    /// </summary>
    public void SetCoin(int p_rawCoin, int p_extraCoin, bool p_hasProScore)
    {        
        if (p_hasProScore)
        {
            m_text_coin.color = m_exp_coin_color_blue;
        }
        else
        {            
            m_text_coin.color = Color.white;
        }
        if (p_extraCoin > 0)
        {
            m_text_coin.text = string.Format("{0}+{1}", p_rawCoin, p_extraCoin);
        }
        else
        {
            m_text_coin.text = p_rawCoin.ToString();
        }
    }

	/// <summary>
	/// The generic back button is always hidden. Upgrade takes precedence over car unlock, so when
	/// both are true only the back-to-upgrades button shows. Rally races swap the next and middle
	/// buttons for the rally award button.
	/// </summary>
	internal void SetBackButton(bool p_hasUpgrade, bool p_hasCarUnlock)
	{
		m_backButton.SetActive(false);

		if(p_hasUpgrade)
		{
			m_backToCarButton.SetActive(false);
			m_backToUpgradesButton.SetActive(true);			
		}
		else if(p_hasCarUnlock)
		{
			m_backToCarButton.SetActive(true);
			m_backToUpgradesButton.SetActive(false);
		}
		else
		{
			m_backToCarButton.SetActive(false);
			m_backToUpgradesButton.SetActive(false);
		}

		if(StaticData.RaceType == RaceType.Rally)
		{
			m_nextButton.gameObject.SetActive(false);
			m_rallyAwardButton.gameObject.SetActive(true);
			m_middleButtons.gameObject.SetActive(false);
		}
		else
		{
			m_middleButtons.gameObject.SetActive(true);
			m_nextButton.gameObject.SetActive(true);
			m_rallyAwardButton.gameObject.SetActive(false);
		}
	}

	internal void SetPosition(int p_position, int p_earnedTokens, int p_totalTokens)
	{
		m_position = p_position;
		m_positionElement.SetPosition(p_position);
		m_positionElement.SetAmount(p_earnedTokens, p_totalTokens);
	}

	internal void SetFuel(int p_savedAmount, int p_totalAmount)
	{
		m_fuelElement.SetAmount(p_savedAmount, p_totalAmount, true);
	}

	internal void SetTokens(int p_collectedTokens, int p_totalTokens)
	{
		m_tokensElement.SetAmount(p_collectedTokens, p_totalTokens);
	}

	/// <summary>
	/// Depends on m_hasProScore, so SetProScore must run first. For 120 and 150, the pro form shows
	/// "120" in the text's own colour and the normal form shows it in white. Both follow it with
	/// "/150" in a second fixed colour.
	/// </summary>
	public void SetTotalScore(int p_playerScore, int p_maxScore)
	{
		if(m_hasProScore)
		{
			m_txtTotalScore.text = string.Format("{0}<color=#8EA4B3FF>/{1}</color>", p_playerScore, p_maxScore);
		}
		else
		{
			m_txtTotalScore.text = string.Format("<color=#FFFFFFFF>{0}</color><color=#8EA4B3FF>/{1}</color>", p_playerScore, p_maxScore);
		}
	}

	/// <summary>
	/// Stores the flag for SetTotalScore and switches the pro coin and the two score backgrounds to
	/// the pro or normal colour.
	/// </summary>
	public void SetProScore(bool p_proScore)
	{
		m_hasProScore = p_proScore;

		m_proScoreCoin.SetActive(p_proScore);		
		m_totalScoreBackground.color = p_proScore ? m_proScoreColor : m_normalScoreColor;
		m_exp_coinBackground.color = p_proScore ? m_proScoreColor : m_normalScoreColor;
	}

	/// <summary>
	/// First link of the reveal chain; each element calls the next stage when its animation ends.
	/// </summary>
	private void StartAnimation()
	{
		m_positionElement.StartAnimation(m_secondsToFillPosition, OnPositionElementFinish);
	}

    private void CloseFirstPackageHandler()
    {
        m_positionElement.StartAnimation(m_secondsToFillPosition, OnPositionElementFinish);
    }

    public void OnPositionElementFinish()
	{
		m_positionPlayed = true;
		CheckPositionElementBackground();
        // Passed as the tokens element's fill duration: 0.8 seconds for normal races and 0
        // otherwise. The 0.5-second pause in WaitAWhile comes first either way.
        float waittime = 0f;
        if (StaticData.RaceType == RaceType.Normal)
        {
            waittime = 0.8f;
        }        
        StartCoroutine(WaitAWhile(m_tokensElement, "step1", waittime, OnCoinsElementFinish));
	}

	public void OnCoinsElementFinish()
	{
		m_coinsPlayed = true;
		CheckCoinElementBackground();
		StartCoroutine(WaitAWhile(m_fuelElement, "step2", 0f, OnFuelElementFinish));
	}

	/// <summary>
	/// Fires the animator trigger for the next stage and waits a fixed 0.5 seconds. It then starts
	/// the element with p_timeInSeconds as its fill duration and p_action as its completion
	/// callback.
	/// </summary>
	private IEnumerator WaitAWhile(RewardsElement p_element, string p_step, float p_timeInSeconds, System.Action p_action)
	{
        m_animator.SetTrigger(p_step);
        yield return new WaitForSeconds(0.5f);
		p_element.StartAnimation(p_timeInSeconds, p_action);
	}

	public void OnFuelElementFinish()
	{
		m_fuelPlayed = true;
        m_animator.SetTrigger("step3");
		// The skipper is hidden once all three elements are done, since only the total-score
		// stages remain.
		m_animationSkipper.SetActive(false);
        RRAudio.PlayRaceOrTotalScoreSound();
        // Invoke takes the method name as a string, so renaming OnTotalScoreFinish stops this call
        // without a compile error; the same holds for the other Invoke calls here.
        Invoke("OnTotalScoreFinish", 0f);
	}

	private void UpdatePlayerTokens()
	{
		OnUpdatePlayerScore.SafeCall();
	}

	/// <summary>
	/// A good result paints the position background in the pro colour; otherwise the background
	/// keeps its current colour.
	/// </summary>
	private void CheckPositionElementBackground()
	{
		if(m_positionElement.HasEarnedGoodResult())
		{
			m_positionElement.CheckProScoreTotalColor();
			m_positionBackground.color = m_proScoreColor;
		}
	}

	private void CheckCoinElementBackground()
	{
		if(m_tokensElement.HasEarnedGoodResult())
		{
			m_tokensElement.CheckProScoreTotalColor();
			m_trackCoinBackground.color = m_proScoreColor;
		}
	}

	private void OnTotalScoreFinish()
	{
		StartCoroutine(TotalScoreAnim());
	}

    /// <summary>
    /// For normal races this waits for the total-score clip to finish. The first time ever, the
    /// pro-score tutorial is marked seen and shown, and TutorialCallOut later continues the chain;
    /// otherwise the end-of-results steps start directly.
    /// </summary>
    IEnumerator TotalScoreAnim()
    {
        if (StaticData.RaceType == RaceType.Normal)
        {
            m_totalScoreAnim.Play("rewards_total_score");
            yield return new WaitForSeconds(m_totalScoreAnim.clip.length);
        }

        if (!UserProfilePersistence.Instance.HasSeenTutorialStep(TutorialSteps.ProScoreTutorial))
        {
            // The tutorial is marked seen before it is shown, so it appears at most once even if
            // the panel closes during it.
            UserProfilePersistence.Instance.SetSeenTutorialStep(TutorialSteps.ProScoreTutorial);
            Invoke("TutorialCallIn", 0.25f);			
        }
        else
        {
            AnimationsFinishCheck();
        }

        yield return null;
    }

	private void AnimationStep4()
	{
		m_animator.SetTrigger("step4");
		Invoke("UpdatePlayerTokens", 0.8f);
		AnimationsFinishCheck();
	}

	private void AnimationsFinishCheck()
	{
		StartCoroutine(OnAnimationsFinish());
	}

	/// <summary>
	/// Final stage of the reveal. For normal races it plays the random-gift sequence if a gift was
	/// earned, then the bottom-bar clip. For every race type it then marks the reveal played,
	/// offers double coins, shows any level-up hint and runs the tutorial, task and video prompts.
	/// </summary>
	private System.Collections.IEnumerator OnAnimationsFinish()
	{
        if (StaticData.RaceType == RaceType.Normal)
        {
            if (RRApplication.Instance.Game.GotGift != null)
            {
                int giftId = RRApplication.Instance.Game.GotGift.Id;
                SetFlagActive(false);

                CreateGift();
                m_giftParent.SetActive(true);
                // The gift overlay must contain children named "awardList" and "awardbg";
                // Transform.Find returns null when a name is missing.
                AwardListComponent awardlist = m_giftParent.transform.Find("awardList").GetComponent<AwardListComponent>();
                // The award is rolled once: the list shows it and the opened gift gives it.
                FreeGiftResource giftAward;
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    giftAward = CommonAwardManager.Instance.GetAward(RandomGiftManager.Instance.GetIOSAwardID());
                }
				else
				{
					giftAward = CommonAwardManager.Instance.GetAward(RRApplication.Instance.Game.GotGift.AwardId);
				}
                awardlist.Init(CommonAwardManager.Instance.GetAwardInfos(giftAward));
                
                // The award list and its background stay hidden until the gift is opened.
                awardlist.gameObject.SetActive(false);
                GameObject awardbg = m_giftParent.transform.Find("awardbg").gameObject;
                awardbg.SetActive(false);
                if (m_giftOpenEffect != null)
                {
                    m_giftOpenEffect.gameObject.SetActive(false);
                }      

                float animTime = 0.6f;
                float flyTime = 0f;

                // The gift starts at y = -9, set by CreateGift, and rises to y = -0.6 over 0.6
                // seconds, so speed is (0, 8.4, 0) / 0.6 = (0, 14, 0) per second.
                Vector3 targetPos = new Vector3(0, -0.6f, 0);
                Vector3 orgPos = m_giftGo.transform.localPosition;
                Vector3 speed = (targetPos - orgPos) / animTime;

                while (flyTime < animTime)
                {
                    flyTime += Time.deltaTime;
                    m_giftGo.transform.localPosition = orgPos + flyTime * speed;
                    yield return null;
                }

                // flyTime grows in whole frame steps, so the last frame can pass the target; the
                // position is snapped back to it here.
                m_giftGo.transform.localPosition = targetPos;

				bool isOpenGift = false;
				// Reset before each pop-up. The callback sets it, and the loop below waits frame
				// by frame until it does.
				m_hasClicked_IOSRandomGift = false;
                //IOS礼包弹窗
                HUIManager.Instance.ShowIOSRandomGift((isSuccess)=> {
					if(isSuccess)
					{
						isOpenGift = true;
					}
					else
					{
						isOpenGift = false;
					}
					m_hasClicked_IOSRandomGift = true;
				});

				while(!m_hasClicked_IOSRandomGift)
				{
					yield return null;
				}

				if(isOpenGift)
				{
					// The award rolled above is granted only when the pop-up reports success;
					// otherwise the gift is dismissed without it.
					ItemManager.Instance.AddItems(giftAward, DlogMoneyFlowReason.RandomGift, DlogItemFlowReason.RandomGift, true);
					Animator giftAnim = m_giftGo.GetComponentInChildren<Animator>();
					if(giftAnim != null)
					{
						// Setting "open" for 0.1 seconds acts as a pulse, and the next 0.6 seconds
						// let the opening animation play before the contents show.
						giftAnim.SetBool("open",true);
						yield return new WaitForSeconds(0.1f);
						giftAnim.SetBool("open", false);
						yield return new WaitForSeconds(0.6f);
					}
					m_audioPlayer.Play("sfx_ui_gift_open");
					awardlist.gameObject.SetActive(true);
					awardbg.SetActive(true);
					if(m_giftAwardEffect != null)
					{
						// Turning the effect off first makes re-activating it restart it, even if
						// it was still active from an earlier gift.
						m_giftAwardEffect.SetActive(false);
						m_giftAwardEffect.SetActive(true);
					}
					
					if(m_giftOpenEffect != null)
					{
						m_giftOpenEffect.gameObject.SetActive(true);
					}

					yield return new WaitForSeconds(2.0f);

					if(m_giftAwardEffect != null)
					{
						m_giftAwardEffect.SetActive(false);
					}
					
					m_giftParent.SetActive(false);
					SetFlagActive(true);
					// Clearing GotGift keeps the gift from being offered again when this sequence
					// runs another time.
					RRApplication.Instance.Game.GotGift = null;

					HSDKManager.DlogCustomEventFlow("randomGift_open_times", string.Empty, string.Empty, string.Empty);

					// Builds the per-gift counter name: an id of 10003 gives
					// "randomGift_open_times3".
					int giftIndex = giftId - 10000;
					HSDKManager.DlogCustomEventFlow("randomGift_open_times" + giftIndex, string.Empty, string.Empty, string.Empty);
				}
				else
				{
					SetFlagActive(true);
					m_giftParent.SetActive(false);
					RRApplication.Instance.Game.GotGift = null;
				}			
            }
            m_bottomAnim.Play("rewards_bottom_bar");
            yield return new WaitForSeconds(m_bottomAnim.clip.length);
        }
        // Set only after the gift and bottom-bar stages. Re-enabling before this point replays the
        // reveal, and OnSkipAnimation still schedules the total-score stage.
        m_animationPlayed = true;
		// A hint is shown for 3 seconds only when the count ExpManager returns for the level
		// change is positive.
		int strengthCount = ExpManager.Instance.GetUpLevelStrength(RRApplication.Instance.Game.BeforLevel, RRApplication.Instance.Game.AfterLevel);
		CheckDoubleButton();
		if(strengthCount > 0)
		{
			HHintPanel.Show(string.Format(TextLocalization.Localize("player_level_up_tip"), RRApplication.Instance.Game.AfterLevel, strengthCount), 3f);
		}

		// Finishing below fifth place sets this preference, and only the first time, since HasKey
		// is checked first.
		if (RRApplication.Instance.Game.EndPlayerPosition > 5 && !PlayerPrefs.HasKey("ShowTutorialUpgradeCarStep"))
        {
            // reset the tutorial for upgrade my car
            PlayerPrefs.SetInt("ShowTutorialUpgradeCarStep", 1);
        }
		
        // Once both next-race tutorials have passed, a pending task pop-up may show; the flag is
        // hidden while it is open and restored by its callback. Until then, the tutorial that
        // matches this race is tried instead.
        if (TutorialManager.Instance.IsTutorialPassed(HTutorialType.Cap_San_Francisco_NextRace) && TutorialManager.Instance.IsTutorialPassed(HTutorialType.Tutorial_Cap_NextRace))
        {
            if (!UserProfilePersistence.Instance.ShouldLoadCongratsScene() && TaskManager.instance.CheckAndShowTaskPopPanel(() => { SetFlagActive(true); }))
            {
                SetFlagActive(false);
            }
        }
		else if(StaticData.Race.ItemId.Contains("tutorial"))
		{
			TutorialManager.Instance.TryShowTutorial(HTutorialType.Tutorial_Cap_NextRace);
		}
		else
		{
			TutorialManager.Instance.TryShowTutorial(HTutorialType.Cap_San_Francisco_NextRace);
		}

        if (StaticData.RaceType == RaceType.Normal)
        {
            WatchVideo();
        }
	}

	private void WatchVideo()
	{
        Debug.Log("robin race city id: " + StaticData.Race.CityId);
        // Outside these three cities, a video for this identifier plays if the advertisement
        // manager allows it, with no completion handler.
        if (StaticData.Race.CityId != "01_san_francisco" && StaticData.Race.CityId != "02_sequoia_national_park" && StaticData.Race.CityId != "00_tutorial")
        {
            if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.AfterFiveWatchAds))
            {
                AdvertisementManager.instance.WatchVideo(VideoIdentifier.AfterFiveWatchAds,null);
            }
        }
	}

	private void TutorialCallIn()
	{

        // Inputs on the active navigation context are suspended during the tutorial animation and
        // resumed in TutorialCallOut 1.4 seconds later.
        if (Branevia.HorizonChase.UINavigation.Context.UINavContextManager.Instance != null && Branevia.HorizonChase.UINavigation.Context.UINavContextManager.Instance.ActiveContext != null)
            Branevia.HorizonChase.UINavigation.Context.UINavContextManager.Instance.ActiveContext.SuspendInputs = true;

		if (RRApplication.Instance != null)
        {
            CallManager m = new CallManager(RRApplication.Instance.UI.IngameUITransform.gameObject);
            m.Call("_call_tutorial_pro_score_in");
			Invoke("TutorialCallOut", 1.4f);
        }
	}

	private void TutorialCallOut()
	{
        if (Branevia.HorizonChase.UINavigation.Context.UINavContextManager.Instance != null && Branevia.HorizonChase.UINavigation.Context.UINavContextManager.Instance.ActiveContext != null)
            Branevia.HorizonChase.UINavigation.Context.UINavContextManager.Instance.ActiveContext.SuspendInputs = false;
        CallManager m = new CallManager(RRApplication.Instance.UI.IngameUITransform.gameObject);
        m.Call("_call_tutorial_pro_score_out");
		// Continues the reveal chain that TotalScoreAnim handed over to the tutorial.
		AnimationsFinishCheck();
	}

	/// <summary>
	/// Jumps every element to its end state. StopAllCoroutines also halts any running WaitAWhile,
	/// total-score or gift coroutine on this component. If the reveal has not finished, the
	/// total-score stage starts 0.3 seconds later.
	/// </summary>
	public void OnSkipAnimation()
	{
		StopAllCoroutines();
		m_positionElement.SkipAnimation();
		m_fuelElement.SkipAnimation();
		m_tokensElement.SkipAnimation();
		CheckPositionElementBackground();
		CheckCoinElementBackground();

		if(!m_animationPlayed)
		{
			Invoke("OnTotalScoreFinish", 0.3f);
		}
	}

	/// <summary>
	/// Skips only the stage in progress. An unfinished position stage jumps to its end and starts
	/// tokens, and an unfinished tokens stage starts fuel. An unfinished fuel stage is completed
	/// here, and after that, or when all three were already done, OnSkipAnimation takes over.
	/// </summary>
	public void OnPartialSkipAnimation()
	{
		StopAllCoroutines();

		if(!m_positionPlayed)
		{
			m_positionPlayed = true;
			m_positionElement.SkipAnimation();
			m_positionElement.CheckGoodResultFeedback();
			CheckPositionElementBackground();
            // Unlike the normal chain, the serialized fill duration is used here for the following
            // element.
            StartCoroutine(WaitAWhile(m_tokensElement, "step1", m_secondsToFillCoins, OnCoinsElementFinish));
			return;
		}
		else if(!m_coinsPlayed)
		{
			m_coinsPlayed = true;
			m_tokensElement.SkipAnimation();
			m_tokensElement.CheckGoodResultFeedback();
			CheckCoinElementBackground();
			StartCoroutine(WaitAWhile(m_fuelElement, "step2", m_secondsToFillFuel, OnFuelElementFinish));
			return;
		}
		else if(!m_fuelPlayed)
		{
			m_fuelPlayed = true;
			m_fuelElement.SkipAnimation();
			m_fuelElement.CheckGoodResultFeedback();
            m_animator.SetTrigger("step3");
            RRAudio.PlayRaceOrTotalScoreSound();
        }

		m_animationSkipper.SetActive(false);
		OnSkipAnimation();
	}

	/// <summary>
	/// Opens the rally score view, hides this panel and initialises the view with the current rally
	/// id.
	/// </summary>
	public void OnGoAwardButtonClicked()
	{
		var comp = HUIManager.Instance.ShowPanel<RallyScoreRankView>("rally_rank_score");
		comp.gameObject.SetActive(true);
		gameObject.SetActive(false);
		var anim = comp.GetComponent<UIAnimationComponent>();
		anim.PlayForward1x("select_track_in");
		comp.Init(StaticData.RallyId, true);
		m_audioPlayer.Play("sfx_ui_entermenu");
	}
	/// <summary>
	/// Set by the iOS random-gift pop-up callback in OnAnimationsFinish; the gift sequence waits
	/// for it.
	/// </summary>
	private bool m_hasClicked_IOSRandomGift;

	/// <summary>
	/// Loads the gift prefab and its open effect only once. Every call moves the gift back to y =
	/// -9 so its rise starts from the same place.
	/// </summary>
	private GameObject CreateGift()
	{
		if(m_giftGo == null)
		{
			m_giftGo = Resourcer.LoadGameObject("Prefabs/Items/gift_fu_coin_ui", m_giftPos);
			m_giftGo.transform.localScale = new Vector3(3f, 3f, 3f);
			m_giftOpenEffect = HUIManager.Instance.LoadEffect("kaifudai_EF", m_giftGo.transform);
			m_giftOpenEffect.gameObject.SetActive(false);
		}

		m_giftGo.transform.localPosition = new Vector3(0, -9, 0);
		
		return m_giftGo;
	}

    private void OnDestroy()
    {
        // Cancels pending Invoke calls such as TutorialCallOut or UpdatePlayerTokens so none of
        // them runs after the component is destroyed.
        CancelInvoke();
    }
}
