/*
 * Fills the post-race results screen and drives what follows it. On enable it reads the finished
 * race from StaticData and RRApplication.Instance.Game and builds the podium and leaderboard. For
 * non-rally races it also fills the rewards and bonus-race panels, clears the results mask and
 * registers a pause-collection key that OnDisable deletes. Leaderboard rows come from the rally
 * result list, from a server rank reply handled in SetPVERank, or from the player's own entry
 * alone. OnNextClick then chains trial-car offers, package popups and end-of-race videos before
 * the rewards or bonus animation plays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.game.city;
using com.branevia.retroracers.model.item.player;
using UnityEngine.EventSystems;
using com.branevia.retroracers.model.item.player.race;
using com.branevia.retroracers.model.item.game.cup;
using System;
using com.branevia.platform;

public class ResultsRewardsView : BaseView
{

    /// <summary>
    /// Animation clip on this object that OnShowBonusRewards plays from its first frame when no
    /// bonus congratulation panel is shown.
    /// </summary>
    private const string BONUS_PANEL_IN = "rewards_car_in";

    [SerializeField]
    private ResultsComponent m_resultsComponent;
    [SerializeField]
    private CarRewardsComponent m_carRewardsComponent;
    [SerializeField]
    private UpgradeRewardsComponent m_upgradeRewardsComponent;

    [SerializeField]
    private RewardsComponent m_rewardsComponent;

    [SerializeField]
    private FacebookScoreHolder m_facebookHolder;

    [SerializeField]
    private Text m_leftTitle;
    [SerializeField]
    private Text m_totalNumberOfTokens;

    [SerializeField]
    private GameObject m_shareBaloon;

    [SerializeField]
    private RawImage m_image_user;
    [SerializeField]
    private Text m_text_userName;

    [SerializeField]
    private Text m_text_useInfo;

    // share btn
    [SerializeField]
    private EventTrigger m_shareButtonTrigger;

    /// <summary>
    /// Set true only by the automatic share path in SetResults, just before the share button click
    /// is simulated; nothing in this class resets it.
    /// </summary>
    public bool ForceShareFlag = false;

    public RewardsComponent RewardsComponent
    {
        get
        {
            return this.m_rewardsComponent;
        }
    }

    /// <summary>
    /// Casts the base view's controller, so it yields null when that controller is of another type.
    /// </summary>
    protected ResultsRewardsController m_controller
    {
        get { return base.m_controller as ResultsRewardsController; }
    }

    protected override void OnEnable()
    {

        base.OnEnable();

        RRApplication.Instance.Game.NotifyResultsShown();

        UpdateLocationTexts();

        // Rally races show only the results part, with no rewards, unlock or upgrade flags, then
        // an optional rally video. The early return also skips the SetResultViewMask(false) call
        // further down.
        if (StaticData.RaceType == RaceType.Rally)
        {
            // The podium, the time and the league's standings of this race.
            SetResults(false, false, false);
            SetRewards(false, false);
            if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.Rally))
            {
                AdvertisementManager.instance.WatchVideo(VideoIdentifier.Rally, null);
            }
            return;
        }
        else
        {
            SpriteHelper.SetPhoto(m_image_user, HAccountManager.Instance.Avatar, true);
            m_text_userName.text = HAccountManager.Instance.Nickname;

            {
                bool isBonusRace = IsBonusRace();
                bool hasUnlockedCar = !string.IsNullOrEmpty(RRApplication.Instance.Game.LastCarUnlockedId);
                int endPlayerPosition = RRApplication.Instance.Game.EndPlayerPosition;
                // Bonus rewards apply only when the player finished at or above the bonus cut-off
                // position. With a cut-off of 3, finishing 2nd gives true and finishing 4th gives
                // false. OnNextClick uses the same test to choose its bonus path.
                bool areRewardsForPosition = isBonusRace && !(endPlayerPosition > RaceManager.instance.GetPostionInBonus());
                bool hasUpgradeTokens = false;
                // Races whose cup id contains "ev_" get no rewards panel, and the next button is
                // told no rewards follow.
                bool isShowRewards = !IsSpecialEventRace();

                // The podium, the time and the race's leaderboard.
                SetResults(isShowRewards, hasUnlockedCar, hasUpgradeTokens);

                if (isShowRewards)
                {
                    //奖励、胜利升级
                    SetRewards(hasUpgradeTokens, hasUnlockedCar);
                }
                if (areRewardsForPosition)
                {
                    // Filled in addition to the rewards panel when both apply; the flags tell the
                    // car-rewards next button what follows it.
                    SetBonusRaceRewards(hasUpgradeTokens, isShowRewards, endPlayerPosition);
                }
                if (hasUpgradeTokens)
                {
                    SetUpgradeRewards(isShowRewards, !isBonusRace);
                }

            }

            // The share button's parent is hidden when a bonus congratulation will be shown, or
            // when the share manager does not allow sharing at game end.
            if (RRApplication.Instance.Game.IsShowBonusCongratulation || !ShareManager.I.IsShareGameFinish())
            {
                m_shareButtonTrigger.transform.parent.gameObject.SetActive(false);
            }
        }

        // Reached only for non-rally races, because of the early return above.
        SetResultViewMask(false);

        // Top-three finishes register the win key and all others the lose key. OnDisable deletes
        // the key using the same test, so the pair matches as long as EndPlayerPosition does not
        // change while the view is enabled.
        if (StaticData.RaceType == RaceType.Normal)
        {
            if (RRApplication.Instance.Game.EndPlayerPosition <= 3)
            {
                DlogPauseCollectionHelper.Register("game_win_pause");
            }
            else
            {
                DlogPauseCollectionHelper.Register("game_lose_pause");
            }
        }

    }
    
    /// <summary>
    /// Mirrors the registration in OnEnable. Rally and other race types registered nothing, so
    /// nothing is deleted for them.
    /// </summary>
    private void OnDisable()
    {
        if (StaticData.RaceType == RaceType.Normal)
        {
            if (RRApplication.Instance.Game.EndPlayerPosition <= 3)
            {
                DlogPauseCollectionHelper.Delete("game_win_pause");
            }
            else
            {
                DlogPauseCollectionHelper.Delete("game_lose_pause");
            }
        }
    }
    /// <summary>
    /// True shows the results component's mask and false hides it; OnEnable clears it for non-rally
    /// races.
    /// </summary>
    public void SetResultViewMask(bool isShow)
    {
        m_resultsComponent.SetMask(isShow);
    }

    /// <summary>
    /// 设置分享信息
    /// </summary>
    private void SetShareInfo()
    {
        // UnityEngine.Random.Range with ints excludes its upper bound, so this picks one of the
        // keys share_result_1 to share_result_10.
        m_text_useInfo.text = TextLocalization.Localize(string.Format("share_result_{0}", UnityEngine.Random.Range(1, 11)));
    }

    /// <summary>
    /// Returns whatever SetShareInfo last wrote. Before the first share click, it is the label's
    /// initial text.
    /// </summary>
    public string GetShareInfo()
    {
        return m_text_useInfo.text;
    }

    internal void StoreFacebookScore(double p_seconds)
    {
        m_facebookHolder.StoreFacebookScore(p_seconds);
    }

    internal void SetShareBaloonVisibility(bool p_visible)
    {
        m_shareBaloon.SetActive(p_visible);
    }

    internal void UpdateLocationTexts()
    {
        com.branevia.retroracers.model.item.game.race.Race l_raceItem = StaticData.Race;

        string l_nameLocation = string.Empty;
        string l_modeLocation = string.Empty;

        // Rally: both header texts are "rally name - race name", and only the race name is
        // localized.
        if (StaticData.RaceType == RaceType.Rally)
        {
            RallyConfig config = RallyManager.Instance.GetConfig(StaticData.RallyId);
            l_nameLocation = string.Format("{0} - {1}", config.RallyName, TextLocalization.Localize(l_raceItem.ItemName));
            l_modeLocation = l_nameLocation;
        }
        else
        {
            // Other races: the first text joins the localized cup and race names, and the second
            // is the localized world-rank title.
            com.branevia.retroracers.model.item.game.cup.Cup l_cupItem = GameItemContainer.Instance.GetGameItem<Cup>(l_raceItem.CupId);
            l_nameLocation = string.Format("{0} - {1}", TextLocalization.Localize(l_cupItem.ItemName), TextLocalization.Localize(l_raceItem.ItemName));
            l_modeLocation = TextLocalization.Localize("world_rank_title");
        }

        m_resultsComponent.SetLeaderboardHeaderText(l_nameLocation, l_modeLocation);
    }

    //奖励信息
    private void SetResults(bool hasRewards, bool hasUnlockedCar, bool hasPendingUpgrade)
    {
        // The next button is told whether rewards, a car unlock or an upgrade follow. The podium
        // gets the final position and the total lap time.
        m_resultsComponent.SetNextButton(hasRewards, hasUnlockedCar, hasPendingUpgrade);
        m_resultsComponent.SetPodium(RRApplication.Instance.Game.EndPlayerPosition, RRApplication.Instance.Game.PlayerCar.LapTimes.TotalTime);

        //绘制赛段排行
        List<FacebookScoreTransport> list = new List<FacebookScoreTransport>();
        // The rally leaderboard has one row per entry in the rally manager's current race result,
        // with no separate row for the local player.
        if (StaticData.RaceType == RaceType.Rally)
        {
            List<RallyPlayerInfo> infos = RallyManager.Instance.CurrentRallyRaceResult;
            for (int i = 0; i < infos.Count; i++)
            {
                string userId = infos[i].BaseInfo.userId;
                string userName = infos[i].BaseInfo.nickname;
                int position = infos[i].Positon;
                double time = infos[i].Time;
                list.Add(new FacebookScoreTransport(userId, userName, position, time, infos[i].BaseInfo.avatar, infos[i].BaseInfo.IsVip));
            }
            m_resultsComponent.SetScores(list, null);
        }
        else
        {
            //获取排行榜数据
            int raceID = RaceManager.instance.GetIDByName(StaticData.Race.ItemId);
            // Total time in whole milliseconds, truncated: 83.4567 s becomes 83456. SetPVERank
            // compares the server's totalTime against the same conversion.
            int lapTime = (int)(RRApplication.Instance.Game.PlayerCar.LapTimes.TotalTime * 1000f);


            // Automatic sharing needs all four conditions: first place, sharing allowed at game
            // end, no bonus congratulation, and the channel switch set to 1 (it reads 0 when
            // unset). The click is simulated 0.1 s later through Invoke by method name, so
            // DoShareTrigger must keep that name.
            if (RRApplication.Instance.Game.EndPlayerPosition == 1
                && ShareManager.I.IsShareGameFinish()
                && !RRApplication.Instance.Game.IsShowBonusCongratulation
                && HChannelSwitchManager.Channel_GetOrDefault("channel_switch__auto_share_game_finish", 0) == 1)
            {
                ForceShareFlag = true;
                Invoke("DoShareTrigger", 0.1f);
            }


            // With ranks shown, offline play calls SetPVERank directly with no data, which passes
            // no rows and no player row. Online, the lap time is committed and SetPVERank receives
            // the server's reply.
            if (RaceManager.instance.IsShowRank())
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    SetPVERank(null, false);
                }
                else {
                    RaceManager.instance.SendCommitPVEData(raceID, lapTime, HDelegateReference.Build<RankInfo, bool>(SetPVERank, null, false));
                }
            }
            else {
                // Without ranks, only the player's own row is passed, using PlayerPosition and
                // this race's total time.
                FacebookScoreTransport myself = null;
                string userId = HAccountManager.Instance.UserId;
                string userName = HAccountManager.Instance.Nickname;
                int position = RRApplication.Instance.Game.PlayerPosition;
                PlayerRace raceItem = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(StaticData.Race.ItemId);
                double time = RRApplication.Instance.Game.PlayerCar.LapTimes.TotalTime;
                int isVip = (int)UserProfilePersistence.Instance.UserProfile.IsVip;
                myself = new FacebookScoreTransport(userId, userName, position, time, HAccountManager.Instance.Avatar, isVip);
                m_resultsComponent.SetScores(null, myself);
            }
                   
        }
        
    }

    /// <summary>
    /// Turns the server rank reply into leaderboard rows and decides whether the new-first-place
    /// effect plays. The effect flag is reset first, so a null reply or a null rank list leaves it
    /// off and passes null for both the list and the player's row.
    /// </summary>
    private void SetPVERank(RankInfo p_rankInfo, bool isSuccess)
    {
        List<FacebookScoreTransport> list = null;
        FacebookScoreTransport myself = null;
        m_controller.m_playNewEffect = false;

        if (p_rankInfo != null && p_rankInfo.rankList != null)
        {
            list = new List<FacebookScoreTransport>();
            double userBestScore = 0;
            int currentRaceScore = (int)(RRApplication.Instance.Game.PlayerCar.LapTimes.TotalTime * 1000f);
            bool currentRaceIsFirst = false;

            for (int i = 0; i < p_rankInfo.rankList.Count; i++)
            {
                string userId = p_rankInfo.rankList[i].userId;
                string userName = p_rankInfo.rankList[i].nickname;
                int position = p_rankInfo.rankList[i].rank;
                // Server times are in milliseconds and are shown in seconds.
                double time = p_rankInfo.rankList[i].totalTime / 1000d;

                // The player's own row supplies the best time. The effect flag can only be armed
                // when that row's time equals this race's milliseconds exactly.
                if (userId == HAccountManager.Instance.UserId)
                {
                    userBestScore = time;
                    if (currentRaceScore == p_rankInfo.rankList[i].totalTime)
                    {
                        currentRaceIsFirst = true;
                    }
                }

                list.Add(new FacebookScoreTransport(userId, userName, position, time, p_rankInfo.rankList[i].avatar, p_rankInfo.rankList[i].IsVip));

            }

            string userId2 = HAccountManager.Instance.UserId;
            string userName2 = HAccountManager.Instance.Nickname;
            int position2 = p_rankInfo.myRank;
            PlayerRace raceItem = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(StaticData.Race.ItemId);
            double time2 = 0;
            // A positive myRank means the player is ranked. In that case the list row's time is
            // used, or myTotalTime when the player is missing from the returned list. Otherwise
            // the locally stored best time is shown; for example, myRank 0 shows
            // raceItem.BestTime.
            if (position2 > 0)
            {
                time2 = userBestScore > 0 ? userBestScore : p_rankInfo.myTotalTime / 1000d;
            }
            else {
                time2 = raceItem.BestTime;
            }
            int isVip2 = (int)UserProfilePersistence.Instance.UserProfile.IsVip;
            myself = new FacebookScoreTransport(userId2, userName2, position2, time2, HAccountManager.Instance.Avatar, isVip2);

            // Example: myRank 1 with a row totalTime of 83456 and this race at 83456 ms turns the
            // effect on; myRank 2 keeps it off.
            if (position2 == 1 && currentRaceIsFirst == true)
            {
                m_controller.m_playNewEffect = true;
            }
        }

        m_resultsComponent.SetScores(list, myself);

        // When the automatic share conditions hold, the first-rank effect is not played from here.
        if (RRApplication.Instance.Game.EndPlayerPosition == 1
            && ShareManager.I.IsShareGameFinish()
            && !RRApplication.Instance.Game.IsShowBonusCongratulation)
        {
            
        }
        else
        {
            PlayeFirstRankEffect();
        }
    }

    /// <summary>
    /// Public, and does nothing unless SetPVERank has set the controller's flag.
    /// </summary>
    public void PlayeFirstRankEffect()
    {
        if (m_controller.m_playNewEffect == true)
        {
            m_resultsComponent.PlayFirstEffect();
        }
    }

  
    /// <summary>
    /// Simulates a click on the share button with no pointer data, so the button's click handlers
    /// run as if it had been pressed.
    /// </summary>
    private void DoShareTrigger()
    {
        m_shareButtonTrigger.OnPointerClick(null);
    }

   
    //奖励和升级
    private void SetRewards(bool p_hasUpgrade, bool p_hasCarUnlock)
	{
        m_rewardsComponent.SetTitle(GetRaceName());
        //金币增加的数量
        m_rewardsComponent.SetCoinPlusValue(RRApplication.Instance.Game.PointsDiff);
        // Position prize, collected coins and remaining fuel all come from the game's end-of-race
        // state.
        int l_playerPosition = RRApplication.Instance.Game.EndPlayerPosition;
        int l_prizeByPosition = RRApplication.Instance.Game.PrizeEarnedByPosition;
        int l_coins = RRApplication.Instance.Game.NumberOfCoinsCollected;
        int l_remainingFuel = RRApplication.Instance.Game.RemainingFuel;
        int l_TotalScore = l_prizeByPosition + l_coins + l_remainingFuel;
        int l_expDiff = RRApplication.Instance.Game.ExpDiff;
        int l_expAddtionDiff = RRApplication.Instance.Game.ExpAddtionDiff;
        int l_coinsDiff = RRApplication.Instance.Game.CoinDiff;
        int l_coinsAddtionDiff = RRApplication.Instance.Game.CoinAddtionDiff;

        int l_raceTokens = GetRaceTokens();
        int l_raceCoins = GetRaceCoins();
        // Fuel is always shown against a maximum of 10.
        int l_remainingFuelMax = 10;
        int l_proScore = GetRaceProScore();

        // All rewards count as collected only with first place, the full position prize and every
        // coin of the race. With TokenPrize 100 and NumberOfCoins 20, position 1, prize 100 and 20
        // coins give true; 19 coins give false.
        bool collectedAllRewards = l_playerPosition == 1
            && (l_prizeByPosition == l_raceTokens)
            && (l_coins == l_raceCoins);

        m_rewardsComponent.SetProScore(collectedAllRewards);
        m_rewardsComponent.SetPosition(l_playerPosition, l_prizeByPosition, l_raceTokens);
        m_rewardsComponent.SetFuel(l_remainingFuel, l_remainingFuelMax);
        m_rewardsComponent.SetTokens(l_coins, l_raceCoins);
        m_rewardsComponent.SetCoin(l_coinsDiff, l_coinsAddtionDiff, collectedAllRewards);
        m_rewardsComponent.SetExp(l_expDiff, l_expAddtionDiff, collectedAllRewards);
        //设置PVE排名信息
        m_rewardsComponent.SetPveRankInfo();

        m_rewardsComponent.SetNewRecord(RRApplication.Instance.Game.HasNewScoreRecord);
        // The back button is told whether an upgrade or a car unlock follows.
        m_rewardsComponent.SetBackButton(p_hasUpgrade, p_hasCarUnlock);
    }

    /// <summary>
    /// Sum of the race's token prize and coin count, or 0 when no race is set.
    /// </summary>
    private int GetRaceProScore()
    {
        if (StaticData.Race == null)
            return 0;
        return StaticData.Race.TokenPrize + StaticData.Race.NumberOfCoins;
    }
  
    /// <summary>
    /// The GameObject argument is ignored, and callers pass null. With a pending bonus
    /// congratulation, the podium is hidden and the congratulation panel shows the bonus for this
    /// city and end position. Otherwise the bonus panel clip is rewound and played forward.
    /// </summary>
    public void OnShowBonusRewards(GameObject go)
    {
        com.branevia.retroracers.model.item.game.city.City l_cityItem = GameItemContainer.Instance.GetGameItem<City>(StaticData.Race.CityId);
        if (RRApplication.Instance.Game.IsShowBonusCongratulation)
        {
            m_resultsComponent.HidePodium();
            var panel = HUIManager.Instance.ShowPanel<CongratulationsBonusView>("CongratulationsBonus", true);
            panel.Init(RaceManager.instance.GetBonus(l_cityItem,RRApplication.Instance.Game.EndPlayerPosition),GetRaceName());
        }
        else
        {
            var l_animation = this.gameObject.GetComponent<Animation>();

            l_animation[BONUS_PANEL_IN].speed = 1;//规定动画播放速度
            l_animation.Rewind(BONUS_PANEL_IN);//动画倒回
            l_animation.Play(BONUS_PANEL_IN);//播放动画
        }
    }
    
    /// <summary>
    /// Fills the car-rewards panel for a bonus race. The bonus itself is set only when the race's
    /// city item is found.
    /// </summary>
    private void SetBonusRaceRewards(bool p_hasUpgrade, bool p_hasRewards,int endPlayerPosition)
    {
        m_carRewardsComponent.SetNextButton(p_hasUpgrade, p_hasRewards);
        m_carRewardsComponent.SetTitle(GetRaceName());
        
        
        com.branevia.retroracers.model.item.game.city.City l_cityItem = GameItemContainer.Instance.GetGameItem<City>(StaticData.Race.CityId);
        if (l_cityItem != null)
            m_carRewardsComponent.SetBonusRace(RaceManager.instance.GetBonus(l_cityItem,endPlayerPosition));
    }

    private void SetCarRewards(bool p_hasUpgrade, bool p_hasRewards)
    {
        m_carRewardsComponent.SetNextButton(p_hasUpgrade, p_hasRewards);
        m_carRewardsComponent.SetTitle(GetRaceName());
        m_carRewardsComponent.SetCar(RRApplication.Instance.Game.LastCarUnlockedId);
    }
    
    /// <summary>
    /// Hands this object's Animation to the upgrade panel; the last flag controls whether that
    /// panel shows rewards.
    /// </summary>
    private void SetUpgradeRewards(bool p_hasRewards, bool p_showRewards)
    {
        m_upgradeRewardsComponent.SetTitle(GetRaceName());
        m_upgradeRewardsComponent.SetUpgrades( this.GetComponent<Animation>());
        m_upgradeRewardsComponent.SetShowRewards(p_showRewards);
    }

    private void SetTotal(int p_totalTokens)
    {
 
    }

    private void SetCollectedTokens(int p_amount)
    {

    }

    /// <summary>
    /// True shows the localized "results" title and false shows the "score" title.
    /// </summary>
    public void SetLeftTitle( bool isResults)
    {
        m_leftTitle.text = TextLocalization.Localize( isResults ? "results" : "score");
    }

    internal void SetNumberOfTokens(int p_numberOfTokens)
    {
        m_totalNumberOfTokens.text = p_numberOfTokens.ToString();
    }

    public void OnFacebookClick()
    {


        m_controller.OnFacebookClick();
    }


    /// <summary>
    /// A fresh random share line is chosen before the controller handles the share, so GetShareInfo
    /// returns the line for this click.
    /// </summary>
    public void OnShareClick()
    {
        Animation mainAnimation = GetComponent<Animation>();

        SetShareInfo();

        m_controller.OnShareClick(mainAnimation);
    }

    /// <summary>
    /// Picks the first matching branch. The order is: bonus-race path for a qualifying bonus
    /// finish, a pending trial-car offer, a first-package offer for a normal race finished below
    /// third after both next-race tutorials, package popups for normal and rally races, then the
    /// rewards animation directly.
    /// </summary>
    public void OnNextClick()
    {
        

        // Same cut-off test as areRewardsForPosition in OnEnable. The trial-car step is marked
        // Over and IsTrialCar is cleared right away, not when the offer closes. Once the offer
        // closes, the end-of-race video check runs and then the bonus rewards show.
        if (IsBonusRace() && RRApplication.Instance.Game.EndPlayerPosition <= RaceManager.instance.GetPostionInBonus())
        {
            if (ActivityManager.instance.TrialCar_step_normal == TrialCarStep.NeedShowBuy)
            {
                ActivityManager.instance.TrialCar_step_normal = TrialCarStep.Over;
                m_resultsComponent.SetPodiumFlagsActive(false);

                ActivityManager.instance.ShowBuyTrialCar(() =>
                {
                    AdvertisementManager.instance.CheckGameEndVedio(VideoIdentifier.NormalEnd, () =>
                    {
                        OnShowBonusRewards(null);
                    });
                });

                StaticData.IsTrialCar = false;
            }
            else {
                
                AdvertisementManager.instance.CheckGameEndVedio(VideoIdentifier.NormalEnd, () =>
                {
                    OnShowBonusRewards(null);
                });
            }
        }
        else if (ActivityManager.instance.TrialCar_step_normal == TrialCarStep.NeedShowBuy)
        {
            ActivityManager.instance.TrialCar_step_normal = TrialCarStep.Over;
            m_resultsComponent.SetPodiumFlagsActive(false);
            // After the trial-car offer closes, the rewards animation plays through
            // CloseFirstPackageHandler.
            ActivityManager.instance.ShowBuyTrialCar(CloseFirstPackageHandler);

            StaticData.IsTrialCar = false;
        }
        else if (StaticData.RaceType == RaceType.Normal
            && RRApplication.Instance.Game.EndPlayerPosition > 3
            && TutorialManager.Instance.IsTutorialPassed(HTutorialType.Cap_San_Francisco_NextRace)
            && TutorialManager.Instance.IsTutorialPassed(HTutorialType.Tutorial_Cap_NextRace)) {
            // Podium flags are hidden only when CheckShowFirstPackage returns true.
            if (ActivityManager.instance.CheckShowFirstPackage(CloseFirstPackageHandler))
            {
                m_resultsComponent.SetPodiumFlagsActive(false);
            }
            
        }
        else if(StaticData.RaceType == RaceType.Normal)
        {
            ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.NormalEnd, ShowReward);
        }
        else if (StaticData.RaceType == RaceType.Rally)
        {
            ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.RallyEnd, ShowReward);
        }
        else
        {
            ShowReward();
        }
    }

    private void CloseFirstPackageHandler()
    {
        ShowReward();
    }

    /// <summary>
    /// Normal races go through the end-of-race video check before the rewards animation, while
    /// other types play it at once. Without a UIAnimationComponent, nothing plays.
    /// </summary>
    private void ShowReward()
    {
        UIAnimationComponent ani = GetComponent<UIAnimationComponent>();

        if (StaticData.RaceType == RaceType.Normal)
        {
            AdvertisementManager.instance.CheckGameEndVedio(VideoIdentifier.NormalEnd, () =>
            {
                if (ani != null)
                {
                    ani.PlayForward2x("rewards_in");
                }
            });
        }
        else
        {
            if (ani != null)
            {
                ani.PlayForward2x("rewards_in");
            }
        }
    }

    /// <summary>
    /// Looks up the race's city and returns its IsBonus flag; returns false when no race is set.
    /// </summary>
    private bool IsBonusRace()
    {
        if (StaticData.Race == null)
            return false;
        return GameItemContainer.Instance.GetGameItem<com.branevia.retroracers.model.item.game.city.City>(StaticData.Race.CityId).IsBonus;
    }

    private bool IsSpecialEventRace()
    {
        if (StaticData.Race == null)
            return false;
        // Contains matches "ev_" anywhere in the cup id, not only at its start.
        return StaticData.Race.CupId.Contains("ev_");     // 暂时用它来判断比赛是否是特殊活动赛
    }

    private string GetRaceName()
    {
        // Without a race, a fixed text is returned instead of a race name.
        if (StaticData.Race == null)
            return "ThisOnlyWorksIfYouComeFromMapScene";
        else
            return StaticData.Race.ItemName;
    }

    /// <summary>
    /// Falls back to 20 coins here and 100 tokens in GetRaceTokens when no race is set; SetRewards
    /// compares the collected amounts against these values.
    /// </summary>
    private int GetRaceCoins()
    {
        if (StaticData.Race == null)
            return 20;
        else
            return StaticData.Race.NumberOfCoins;
    }

    private int GetRaceTokens()
    {
        if (StaticData.Race == null)
            return 100;
        else
            return StaticData.Race.TokenPrize;
    }
}
