/*
 * Drives a race results screen in Unity by toggling scene objects that are assigned in the
 * inspector. It picks one "next" button from the race outcome and fills a leaderboard by cloning a
 * hidden row template. It shows the player's podium slot with a formatted time and, after a delay,
 * a new-record badge. It also hands off from the results screen to the rally rank view. Most
 * setters first switch off every alternative they control and then switch one on, so calling them
 * again replaces the earlier state.
 */
using Branevia.DoctorAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResultsComponent : MonoBehaviour
{
    /// <summary>
    /// One finishing slot's objects, serialized so each entry is wired in the inspector; SetPodium
    /// maps race position 1 to list index 0.
    /// </summary>
    [Serializable]
    private class PodiumComponent
    {
        public GameObject Podium;

        public GameObject NewRecord;

        public Text TimeMinutes;

        public Text TimeSeconds;

        public Text TimeMilisseconds;

        public GameObject flagLeft;

        public GameObject flagRight;

        /// <summary>
        /// The null checks let a podium be set up without one or both flags.
        /// </summary>
        public void SetFlagActive(bool active)
        {
            if (this.flagLeft != null)
            {
                this.flagLeft.SetActive(active);
            }
            if (this.flagRight != null)
            {
                this.flagRight.SetActive(active);
            }
        }
    }

    [SerializeField]
    private GameObject m_goNextButton;

    [SerializeField]
    private GameObject m_goNextButtonCar;

    [SerializeField]
    private GameObject m_goNextButtonUpgrade;

    [SerializeField]
    private GameObject m_goNextButtonNoReward;

    [SerializeField]
    private GameObject m_goRallyAwardButton;

    /// <summary>
    /// Parent layout group that SetScores places each cloned leaderboard row under.
    /// </summary>
    [SerializeField]
    private VerticalLayoutGroup m_transformConnected;

    [SerializeField]
    private FacebookScoreComponent m_connectedComponent;

    [SerializeField]
    private FacebookScoreComponent m_disconnectedComponent;

    /// <summary>
    /// Ordered podium slots; SetPodium clamps positions beyond the last entry onto the last one.
    /// </summary>
    [SerializeField]
    private List<ResultsComponent.PodiumComponent> m_racePositions;

    [SerializeField]
    private Text m_txtAnyPositionNumber;

    [SerializeField]
    private Text m_txtAnyPositionSufix;

    [SerializeField]
    private Text m_leaderboardHeader;

    [SerializeField]
    private Text m_worldRankTitle;

    [SerializeField]
    private GameObject m_barWorldTile;

    [SerializeField]
    private GameObject m_myWorldRankBar;

    [SerializeField]
    private RectTransform m_myWoldRankParent;

    [SerializeField]
    private RectTransform m_normalWorldRankParent;

    [SerializeField]
    private GameObject m_firstEffect;

    [SerializeField]
    private ResultsRewardsView m_resultsView;

    /// <summary>
    /// Row for the player's own rank, filled by SetScores and SetMyRank rather than cloned.
    /// </summary>
    [SerializeField]
    private FacebookScoreComponent m_outOfRank;

    [SerializeField]
    private RectTransform m_connectPanel;

    [SerializeField]
    private RallyScoreRankView m_rallyScoreRankView;

    [SerializeField]
    private DoctorAudioPlayer m_audioPlayer;

    [SerializeField]
    private Text m_norankTip;

    [SerializeField]
    private GameObject m_image_buttom_mask;

    [SerializeField]
    private GameObject m_podium;

    public void SetLeaderboardHeaderText(string p_title, string worldRankTile)
    {
        this.m_leaderboardHeader.text = p_title;
        this.m_worldRankTitle.text = worldRankTile;
    }

    public void HidePodium()
    {
        this.m_podium.SetActive(false);
    }

    /// <summary>
    /// Priority is new car, then pending upgrade, then rewards, then the rally award on a rally's
    /// last race, then the plain no-reward button; all five are hidden first so exactly one ends up
    /// shown, e.g. rewards plus a new car shows only the car button.
    /// </summary>
    public void SetNextButton(bool p_hasRewards, bool p_hasNewCar, bool p_hasPendingUpgrade)
    {
        this.m_goNextButton.SetActive(false);
        this.m_goNextButtonCar.SetActive(false);
        this.m_goNextButtonUpgrade.SetActive(false);
        this.m_goNextButtonNoReward.SetActive(false);
        this.m_goRallyAwardButton.SetActive(false);
        if (p_hasNewCar)
        {
            this.m_goNextButtonCar.SetActive(true);
        }
        else if (p_hasPendingUpgrade)
        {
            this.m_goNextButtonUpgrade.SetActive(true);
        }
        else if (p_hasRewards)
        {
            this.m_goNextButton.SetActive(true);
        }
        else if (StaticData.RaceType == RaceType.Rally)
        {
            if (RallyManager.Instance.IsLastRace(StaticData.RallyId, StaticData.RallyRaceId))
            {
                this.m_goRallyAwardButton.SetActive(true);
            }
            else
            {
                this.m_goNextButtonNoReward.SetActive(true);
            }
        }
        else
        {
            this.m_goNextButtonNoReward.SetActive(true);
        }
    }

    public void SetMask(bool isShow)
    {
        this.m_image_buttom_mask.SetActive(isShow);
    }

    public void SetScores(List<FacebookScoreTransport> p_transports, FacebookScoreTransport myInfo = null)
    {
        this.m_disconnectedComponent.transform.parent.gameObject.SetActive(false);
        this.m_transformConnected.transform.parent.gameObject.SetActive(true);
        // Rally races hide the own-rank container and turn on the background image of the normal
        // container; every other race type does the reverse.
        if (StaticData.RaceType == RaceType.Rally)
        {
            this.m_myWoldRankParent.gameObject.SetActive(false);
            this.m_normalWorldRankParent.GetComponent<Image>().enabled = true;
        }
        else
        {
            this.m_myWoldRankParent.gameObject.SetActive(true);
            this.m_normalWorldRankParent.GetComponent<Image>().enabled = false;
        }
        if (p_transports != null)
        {
            // The template row stays inactive; each transport gets a clone that is filled,
            // parented under the layout group, then activated.
            this.m_connectedComponent.gameObject.SetActive(false);
            for (int i = 0; i < p_transports.Count; i++)
            {
                FacebookScoreComponent facebookScoreComponent = UnityEngine.Object.Instantiate<FacebookScoreComponent>(this.m_connectedComponent);
                facebookScoreComponent.SetScoreComponent(p_transports[i], true);
                TransformUtils.SetParent(facebookScoreComponent.transform, this.m_transformConnected.transform);
                facebookScoreComponent.gameObject.SetActive(true);
            }
            this.m_myWorldRankBar.SetActive(true);
            this.m_barWorldTile.SetActive(true);
            this.m_norankTip.gameObject.SetActive(false);
            // With a list but no own entry, the own-rank bar is still shown but its row keeps its
            // previous contents.
            if (myInfo != null)
            {
                this.m_outOfRank.SetScoreComponent(myInfo, true);
            }
        }
        else
        {
            // With no list, the title bar is hidden, and without own data a localized error tip
            // takes the place of the own-rank bar.
            this.m_barWorldTile.SetActive(false);
            if (myInfo == null)
            {
                this.m_myWorldRankBar.SetActive(false);
                this.m_norankTip.text = TextLocalization.Localize("pve_rank_error");
                this.m_norankTip.gameObject.SetActive(true);
            }
            else
            {
                this.m_myWorldRankBar.SetActive(true);
                this.m_outOfRank.SetScoreComponent(myInfo, true);
                this.m_norankTip.gameObject.SetActive(false);
            }
        }
    }

    public void PlayFirstEffect()
    {
        // Turning the object off before on restarts it even when it is already active, which
        // re-runs its enable-time behaviour.
        this.m_firstEffect.SetActive(false);
        this.m_firstEffect.SetActive(true);
    }

    public void SetMyRank(FacebookScoreTransport myInfo)
    {
        if (myInfo != null)
        {
            this.m_outOfRank.gameObject.SetActive(true);
            this.m_outOfRank.SetScoreComponent(myInfo, true);
            // The panel's top offset grows from -60 to -160 when the own-rank row is visible,
            // leaving room for that row.
            this.m_connectPanel.offsetMax = new Vector2(0f, -160f);
            return;
        }
        this.m_outOfRank.gameObject.SetActive(false);
        this.m_connectPanel.offsetMax = new Vector2(0f, -60f);
    }

    internal void SetPodium(int p_position, double p_time)
    {
        for (int i = 0; i < this.m_racePositions.Count; i++)
        {
            // Every podium and badge is cleared first so only the chosen slot stays visible.
            this.m_racePositions[i].Podium.SetActive(false);
            this.m_racePositions[i].NewRecord.SetActive(false);
        }
        // Position is 1-based: position 1 gives index 0, position 0 or below also gives 0, and
        // position 7 with three slots gives index 2.
        int index = Mathf.Clamp(p_position - 1, 0, this.m_racePositions.Count - 1);
        ResultsComponent.PodiumComponent podiumComponent = this.m_racePositions[index];
        podiumComponent.Podium.SetActive(true);
        this.SetTime(p_time, podiumComponent.TimeMinutes, podiumComponent.TimeSeconds, podiumComponent.TimeMilisseconds);
        if (RRApplication.Instance.Game.HasNewTimeRecord)
        {
            // The badge appears after 0.75 seconds through a coroutine owned by this component, so
            // it only fires while this object stays active.
            base.StartCoroutine(this.EnableNewRecord(podiumComponent, 0.75f));
        }
        // Positions past third are also written as a number and an upper-cased ordinal suffix,
        // e.g. 5 becomes "5" plus the suffix from HudController.GetOrdinal.
        if (p_position > 3)
        {
            this.m_txtAnyPositionNumber.text = p_position.ToString();
            this.m_txtAnyPositionSufix.text = HudController.GetOrdinal(p_position).ToUpper();
        }
    }

    internal void SetPodiumFlagsActive(bool active)
    {
        for (int i = 0; i < this.m_racePositions.Count; i++)
        {
            this.m_racePositions[i].SetFlagActive(active);
        }
    }

    /// <summary>
    /// Fills three texts from a time in seconds, or dashes when the time is negative. For example,
    /// 83.456 gives 1 minute, 23 seconds and 456 ms, shown as "01'", "23''" and "45". Integer
    /// division truncates to hundredths. Only the minutes component is used, so whole hours do not
    /// appear.
    /// </summary>
    private void SetTime(double p_time, Text p_minutes, Text p_seconds, Text p_milisseconds)
    {
        if (p_time >= 0.0)
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(p_time);
            p_minutes.text = string.Format("{0:00}'", timeSpan.Minutes);
            p_seconds.text = string.Format("{0:00}''", timeSpan.Seconds);
            p_milisseconds.text = string.Format("{0:00}", timeSpan.Milliseconds / 10);
            return;
        }
        p_minutes.text = "--'";
        p_seconds.text = "--''";
        p_milisseconds.text = "--";
    }

    private IEnumerator EnableNewRecord(ResultsComponent.PodiumComponent p_podium, float p_delay)
    {
        // Waits the given delay, then reveals the badge and plays its sound.
        yield return new WaitForSeconds(p_delay);
        p_podium.NewRecord.SetActive(true);
        DoctorAudio.Play("sfx_ui_newrecord", false);
    }

    public void OnGoAwardButtonClicked()
    {
        // The rank view is activated before this screen hides itself. Its intro animation then
        // plays, and it is initialized with the current rally id before the rewards view's title
        // and the menu sound are updated.
        this.m_rallyScoreRankView.gameObject.SetActive(true);
        base.gameObject.SetActive(false);
        UIAnimationComponent component = this.m_rallyScoreRankView.GetComponent<UIAnimationComponent>();
        component.PlayForward1x("select_track_in");
        this.m_rallyScoreRankView.Init(StaticData.RallyId, false);
        this.m_resultsView.SetLeftTitle(false);
        this.m_audioPlayer.Play("sfx_ui_entermenu");
    }
}
