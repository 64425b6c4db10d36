/*
 * Builds the track-selection screen and hands the chosen race on to car selection or to a rank
 * panel. Awake gathers every child RaceSelectionComponent and keys it by its NumberOfTracks.
 * SetupTracks resolves a city's races, picks the component whose key matches the race count, and
 * toggles the first unfinished race at the end of the frame. Selecting a race goes through
 * OnSelectRace, which writes StaticData.Race, updates the environment and background, and shows
 * any unlock condition. The Next, back and rank handlers then read that shared StaticData.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using com.branevia.retroracers.model.item.game.city;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.game.cup;
using com.branevia.retroracers.model.item.game.race.ui;
using System;

/// <summary>
/// This component is responsible for containing the views for the "Select Track" UI screen.
/// It is in charge of instantiating the NormalRace and BonusRace components, respectively,
/// each section has an anchor (an empty game object that, in design, lets us know where the
/// section is going to be placed).
/// </summary>
public class RaceSelectionView : MonoBehaviour
{
    [SerializeField]
    private SelectedRaceBackground m_background;
    [SerializeField]
    private CarSelectionView m_carSelectionView;

    public RaceSelectionController Controller { private get; set; }

    private EnvironmentManager m_envManager;
    private List<RaceSelectionComponent> m_trackViews; /* All track view components found as children */
    /// <summary>
    /// Keys are track counts, with two special keys: 0 for a single normal race and -1 for a single
    /// event-cup race.
    /// </summary>
    private Dictionary<int, RaceSelectionComponent> m_trackViewsMapping; /* Mapping of track view components to a number of tracks */
    /// <summary>
    /// Set in SetupTracks but never read here.
    /// </summary>
    private string m_cityId; /* Current city I'm selecting (to restore when going back) */

    private void Awake()
    {
        m_envManager = FindObjectOfType<EnvironmentManager>();
        m_trackViews = new List<RaceSelectionComponent>();
        m_trackViewsMapping = new Dictionary<int, RaceSelectionComponent>();
        // Passing true includes inactive children, so layouts hidden in the scene are still found
        // and registered.
        GetComponentsInChildren<RaceSelectionComponent>(true, m_trackViews);
        for (int i = 0; i < m_trackViews.Count; i++)
        {
            RaceSelectionComponent raceSelectionView = m_trackViews[i];
            // Every component is initialized, including one whose key is a duplicate and is left
            // out of the mapping.
            raceSelectionView.Initialize(this);
            // On a duplicate key the first component found keeps the slot and later ones are only
            // logged.
            if (m_trackViewsMapping.ContainsKey(raceSelectionView.NumberOfTracks))
            {
                HDebug.LogError("[SelectTrackView::Awake] Number of tracks already found in dictionary.");
                continue;
            }
            m_trackViewsMapping.Add(raceSelectionView.NumberOfTracks, raceSelectionView);
        }

        UIEventListener.Get(m_rankButton).onClick = OnRankButton;
    }

    private void OnEnable()
    {
        // OnDisable removes the same handler, so re-enabling the screen never adds a second
        // subscription.
        TutorialManager.Instance.OnTutorialOver += CheckTutorial;
    }
    public void OnDisable() {
        TutorialManager.Instance.OnTutorialOver -= CheckTutorial;
    }

    /// <summary>
    /// Unpack the track data given the city.
    /// </summary>
    /// <param name="p_city">The city whose races are shown.</param>
    public void SetupTracks(City p_city)
    {
        /* Rank button config: */
        if (p_city.ItemId.Contains("tutorial")
         || p_city.IsBonus
         || p_city.CupId.Contains("ev_"))
        {
            // Tutorial cities, bonus cities and event cups (CupId containing "ev_") never show the
            // rank button.
            m_rankButton.SetActive(false);
        }
        else
        {
            m_rankButton.SetActive(RaceManager.instance.IsShowRank());
        }

        /* Set the racetype to normal */
        StaticData.RaceType = RaceType.Normal;

        /* Unpack the race item ids */
        List<Race> raceItems = new List<Race>();
        for (int i = 0; i < p_city.RacesIds.Count; i++)
        {
            Race race = GameItemContainer.Instance.GetGameItem<Race>(p_city.RacesIds[i]);
            if (race == null)
            {
                // An unresolved id is logged and skipped, so raceItems can hold fewer entries than
                // RacesIds.
                HDebug.LogError(string.Format("[SelectTrackView::SetupTracks] The RaceId in \"{0}\".RacesIds[{1}] is invalid.", p_city.ItemId, i));
                continue;
            }
            raceItems.Add(race);
        }

        /* Disable all race views */
        for (int i = 0; i < m_trackViews.Count; i++)
        {
            // Every layout is hidden first, so only the one chosen below stays visible.
            m_trackViews[i].HideTracks();
        }
        int numRaces = raceItems.Count;
        // Only a single race changes the key. An event cup gives -1, a normal city gives 0, and a
        // bonus city keeps 1. Three races give key 3.
        if (raceItems.Count == 1)
        {
            if (p_city.CupId.Contains("ev_"))
            {
                numRaces = -1;
            }
            else if (!p_city.IsBonus)
            {
                numRaces = 0;
            }
        }

        // The indexer throws if no child component has this key, so the scene needs a layout for
        // every key a city can produce.
        m_trackViewsMapping[numRaces].ShowTracks(raceItems);
        // If every race is finished, the loop never breaks and the first race stays the target.
        // This line needs at least one resolved race.
        Race target = raceItems[0];
        for(int i=0;i < raceItems.Count;i++)
        {
            if(!UnlockManager.Instance.CheckRaceFinished(raceItems[i]))
            {
                target = raceItems[i];
                break;
            }
        }
        // The coroutine runs on RRMap's instance, so its lifetime is tied to that object rather
        // than to this screen.
        RRMap.Instance.StartCoroutine(ToggleRaceNextFrame(m_trackViewsMapping[numRaces],target));
        // The cup must resolve, because its name is read on the next line.
        Cup cup = GameItemContainer.Instance.GetGameItem<Cup>(p_city.CupId);
        m_background.CupName.text = TextLocalization.Localize(cup.ItemName);
        m_cityId = p_city.ItemId;

        CheckTutorial();
    }

    private void CheckTutorial()
    {
        TutorialManager.Instance.TryShowTutorial(HTutorialType.Track_Next);
    }

    /// <summary>
    /// Toggles a track at the end of the frame.
    /// </summary>
    /// <param name="p_component">Component to deal with.</param>
    /// <param name="p_race">The Race to toggle.</param>
    private IEnumerator ToggleRaceNextFrame(RaceSelectionComponent p_component, Race p_race)
    {
        // Waits until the frame ends, so the toggle happens after ShowTracks has run in the same
        // frame.
        yield return new WaitForEndOfFrame();
        p_component.UntoggleRaces();
        p_component.ToggleRace(p_race);
    }

    /// <summary>
    /// Callback from the normal race/bonus race components per race button instance
    /// </summary>
    public void OnSelectRace (Race p_race)
    {
        StaticData.Race = p_race;
        // The environment and race name update only if an EnvironmentManager was found in Awake.
        // The pass condition below is set either way.
        if (m_envManager != null)
        {
            RaceUIData raceUiData = RRMap.GetCachedUIData(p_race.ItemId);
            m_envManager.SetAnimation(raceUiData.EnvironmentAnimation);
            m_envManager.SetBackground(raceUiData.DayTexture, raceUiData.NightTexture, raceUiData.AlphaTexture);
            m_background.RaceName.text = TextLocalization.Localize(p_race.ItemName);
        }

        _SetupRacePassCondition(p_race);
    }

    public void OnDeselectRace()
    {
        _txtPassCondition.text = string.Empty;
        _txtPassPanel.SetActive(false);
    }

    /// <summary>
    /// The panel shows only when the race has an unlock config and is not yet finished. Otherwise
    /// it is cleared and hidden.
    /// </summary>
    private void _SetupRacePassCondition(Race p_race)
    {
        UnlockConfig unlockConfig = UnlockManager.Instance.Get(p_race.ItemId);
        if (unlockConfig!=null 
            && !UnlockManager.Instance.CheckRaceFinished(p_race))
        {
            // A condition type not listed here leaves this empty, yet the panel is still shown
            // with the outer message.
            string conditionMessage = string.Empty;
            if(unlockConfig.ConditionType1==UnlockConditionType.Position)
            {
                conditionMessage = string.Format(TextLocalization.Localize("race_unlock_condition_position"), unlockConfig.ConditionValue1);
            }
            else if(unlockConfig.ConditionType1==UnlockConditionType.FinishTime)
            {
                // ConditionValue1 is read as whole seconds. For example, 95 becomes 1 minute and
                // 35 seconds in the message.
                TimeSpan timeSpan = TimeSpan.FromSeconds(Convert.ToInt32(unlockConfig.ConditionValue1));
                conditionMessage = string.Format(TextLocalization.Localize("race_unlock_condition_finishTime"), timeSpan.Minutes, timeSpan.Seconds);
            }
            else if(unlockConfig.ConditionType1==UnlockConditionType.DriftCount)
            {
                conditionMessage = string.Format(TextLocalization.Localize("race_unlock_condition_driftCount"), unlockConfig.ConditionValue1);
            }
            else if(unlockConfig.ConditionType1==UnlockConditionType.CollisionCount)
            {
                conditionMessage = string.Format(TextLocalization.Localize("race_unlock_condition_collisionCount"), unlockConfig.ConditionValue1);
            }

            _txtPassCondition.text = string.Format(TextLocalization.Localize("race_pass_condition"), conditionMessage);
            _txtPassPanel.SetActive(true);
        }
        else
        {
            _txtPassCondition.text = string.Empty;
            _txtPassPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Shows this screen with the given race toggled.
    /// </summary>
    /// <param name="p_race">The race to toggle.</param>
    public void ToggleRace (Race p_race)
    {
        /* Animate the screen in */
        Animation animation = GetComponent<Animation>();
        animation.Play("select_track_in");

        /* Toggle the race in the component of its city */
        City city = GameItemContainer.Instance.GetGameItem<City>(p_race.CityId);
        // The key comes from the city's declared NumberOfRaces, not from resolved ids, and it has
        // no event-cup case. A single normal race maps to 0, and anything else uses the count.
        int numRaces = (city.NumberOfRaces == 1 && !city.IsBonus) ? 0 : city.NumberOfRaces;
        RaceSelectionComponent bonusComponent = m_trackViewsMapping[numRaces];
        // Unlike SetupTracks, this uses this object's own StartCoroutine, so the screen must be
        // active when it is called.
        StartCoroutine(ToggleRaceNextFrame(bonusComponent, p_race));
    }

    /// <summary>
    /// After returning from the RaceInfo screen.
    /// </summary>
    public void PlayInAnimation()
    {
        Animation[] animations = GetComponentsInChildren<Animation>(true);
        for(int i=0;i < animations.Length;i++)
        {
            // Only the Animation on this GameObject itself plays. Child animations found by the
            // search are skipped.
            if(animations[i].gameObject == gameObject)
            {
                animations[i].Play("select_track_in");
            }
        }
    }

    [System.Serializable]
    private struct SelectedRaceBackground
    {
        public Text RaceName;
        public Text CupName;
    }

    /// <summary>
    /// When the back button is pressed, the package popup is checked before returning
    /// to the world map, and a bonus video is offered after a bonus race.
    /// </summary>
    /// <param name="go"></param>
    public void OnBackButtonClick(GameObject go)
    {
        // The world-map tutorial, unlock-city popup and buy-car prompt run inside the
        // package-popup callback, so their timing depends on CheckPackagePopup.
        ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.Main,()=> {
            TutorialManager.Instance.CheckWorldMapTutorial();
            RaceManager.instance.CheckShowLastUnlockCityPopup(RaceJumpState.GameToRace);
            RRMap.Instance.WorldMap.ShowBuyCarWord();
        });

        // This check runs straight after the popup is requested. It reads StaticData.Race, so a
        // race must have been selected.
        if (StaticData.RaceType == RaceType.Normal)
        {
            City city = GameItemContainer.Instance.GetGameItem<City>(StaticData.Race.CityId);
            if (city != null && city.IsBonus)
            {
                if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.Bonus))
                {
                    AdvertisementManager.instance.WatchVideo(VideoIdentifier.Bonus, null);
                }
            }
        }
    }

    /// <summary>
    /// Callback from the Next button.
    /// </summary>
    public void OnNextButtonClicked()
    {
        UIAnimationComponent uiAnimation = GetComponent<UIAnimationComponent>();
        // The outgoing animation is started before the car view is activated and set up, so the
        // two screens animate over each other.
        uiAnimation.PlayBackward1xAndDeactivate("select_track_out");
        // The car view is activated before SetupCars runs on it.
        m_carSelectionView.gameObject.SetActive(true);
        m_carSelectionView.SetupCars(string.Empty);
        UIAnimationComponent uiNextComponent = m_carSelectionView.GetComponent<UIAnimationComponent>();
        uiNextComponent.PlayForward1x("select_car_in");
    }

    [SerializeField]
    private Text _txtPassCondition;
    [SerializeField]
    private GameObject _txtPassPanel;

    [SerializeField]
    private GameObject m_rankButton;

    private void OnRankButton(GameObject go)
    {
        Debug.Log("cur race id:" + StaticData.Race.ItemId);
        HUIManager.Instance.ShowLoadingMask(true, true);
        // The race's ItemId is turned into a numeric id for the request. ShowRank receives the
        // result and the success flag.
        RaceManager.instance.SendGetPVERank(RaceManager.instance.GetIDByName(StaticData.Race.ItemId), HDelegateReference.Build<RankInfo, bool>(ShowRank,this,true));
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);
    }

    public void ShowRank(RankInfo rankInfo, bool success)
    {
        // The loading mask is hidden on both outcomes, pairing with the ShowLoadingMask(true,
        // true) in OnRankButton.
        HUIManager.Instance.ShowLoadingMask(false, true);
        if (success)
        {
            GetComponent<UIAnimationComponent>().PlayBackward2xAndDeactivate("select_track_out");
            PveDayRankView prefab = HUIManager.Instance.ShowPanel<PveDayRankView>("PveDayRankPanel", true);
            // The title child is optional, and its animation only plays if the path exists in the
            // panel.
            Transform titleTrans = prefab.transform.Find("titlePanel/title");
            if (titleTrans != null)
            {
                titleTrans.gameObject.SetActive(true);
                titleTrans.GetComponent<UIAnimationComponent>().PlayForward1x("title_in");
            }
            prefab.GetComponent<UIAnimationComponent>().PlayForward1x("select_panel_in");
            // Init runs after the panel's in-animation starts, and receives the race id taken from
            // StaticData.
            prefab.Init(rankInfo, StaticData.Race.ItemId);
        }
        else
        {
            // On failure this screen stays open and only a localized error modal is added.
            ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("rally_get_rank_error_tip"));
        }
    }
}
