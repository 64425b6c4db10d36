/*
 * Drives the rally race-selection screen. Each time it is enabled, it rebuilds the row of race
 * items for the current rally, refreshes the ticket count, buttons, award list and score-button
 * label, then selects and scrolls to the currently open race. Whether the rally is bought decides
 * which toggle is selected, which buttons show and whether items get real races. Selecting a race
 * stores the choice in StaticData and swaps the environment background. The buttons call rally
 * manager requests (buy, reset, AI match) or an ad reward, and their callbacks either refresh the
 * screen through Init or move on to car selection, the score ranking panel or the world map.
 */
using System.Collections.Generic;
using UnityEngine;
using Branevia.HorizonChase.UINavigation.Context;
using System.Collections;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.game.race.ui;
using com.branevia.retroracers.model.item.game.city;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using Branevia.DoctorAudio;



public class RallyRaceSelectionView : MonoBehaviour
{

    private RallyRaceSelectionController controller;

    [SerializeField]
    private SelectedRaceBackground m_background;

    /// <summary>
    /// Looked up once in Awake and may be null; every use checks for null first.
    /// </summary>
    private EnvironmentManager environmentMananager;

    /// <summary>
    /// Keyed by the track count computed in ToggleRace; a missing key makes that lookup throw.
    /// </summary>
    private Dictionary<int, RaceSelectionComponent> trackViewsMapping;

    [SerializeField]
    private GameObject m_raceItemGo;

    [SerializeField]
    private Transform m_racePanel;

    #region ScollRect pos

    [SerializeField]
    private ScrollRect m_scrollRect;

    #endregion

    [SerializeField]
    private GameObject m_scoreButton;

    [SerializeField]
    private Text m_scoreButtonText;

    /// <summary>
    /// Created on the first score-button click that passes the score check, then reused and
    /// reactivated on later clicks.
    /// </summary>
    private RallyScoreRankView m_scoreRankView;

    [SerializeField]
    private AwardListComponent m_awardList;

    [SerializeField]
    private Text m_ticketCount;

    [SerializeField]
    private GameObject m_quitButton;

    [SerializeField]
    private GameObject m_nextButton;

    [SerializeField]
    private GameObject m_buyButton;

    [SerializeField]
    private GameObject m_backButton;

    [SerializeField]
    private GameObject m_toRaceButton;

    [SerializeField]
    private GameObject m_vedioButton;

    [SerializeField]
    private Camera m_raceCamera;

    /// <summary>
    /// Filled by SetupTracks; the buy handler reads buyState from it, so SetupTracks must have run
    /// first, which OnEnable ensures.
    /// </summary>
    private RallyInfoDown m_rallyInfo;

    /// <summary>
    /// The item at index 0 of the current row; the buy flow plays its animations.
    /// </summary>
    private RallyRaceItem m_fistRaceItem;



    public RallyRaceSelectionController Controller
    {
        private get { return controller; }
        set { controller = value; }
    }

    void Awake()
    {
        environmentMananager = FindObjectOfType<EnvironmentManager>();
    }

    void Start()
    {
        // Start runs after the first OnEnable, so the first Init happens before these click
        // handlers are attached.
        UIEventListener.Get(m_scoreButton).onClick = OnScoreButtonClicked;
        UIEventListener.Get(m_quitButton).onClick = OnQuitButtonClicked;
        UIEventListener.Get(m_backButton).onClick = OnBackButtonClicked;
        UIEventListener.Get(m_buyButton).onClick = OnBuyButtonClicked;
        UIEventListener.Get(m_nextButton).onClick = OnNextButtonClicked;
        UIEventListener.Get(m_toRaceButton).onClick = OnGotoMainRaceClicked;
        UIEventListener.Get(m_vedioButton).onClick = OnVedioButtonClicked;
    }

    void OnEnable()
    {
        // Runs on every enable so the screen reflects rally state changed while it was hidden.
        Init();
    }

    public void Init()
    {
        SetupTracks(RallyManager.Instance.CurrentRallyId);
        StaticData.RaceType = RaceType.Rally;
        CheckVedioButton();
    }

    private void CheckVedioButton()
    {
        if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.LeagueTicket))
        {
            m_vedioButton.SetActive(false);
        }
        else
        {
        
            m_vedioButton.SetActive(false);
        }
    }

    /// <summary>
    /// Wider screens get a narrower field of view (41 instead of 45) and a 0.9 scale on the race
    /// row.
    /// </summary>
    private void SetResolution()
    {
        if (HResolutionUtil.IsWiderResolution())
        {
            m_raceCamera.fieldOfView = 41;
            m_racePanel.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        }
        else
        {
            m_raceCamera.fieldOfView = 45;
            m_racePanel.localScale = Vector3.one;
        }
    }

    public void SetupTracks(int p_rallyId)
    {
        SetResolution();

        m_ticketCount.text = ItemManager.Instance.GetItemCount(ItemManager.LEAGUETICKETID).ToString();
        
        // Stored before any handler runs, because the score, quit and AI-match handlers all read
        // the rally id from StaticData.
        StaticData.RallyId = p_rallyId;

        m_rallyInfo = RallyManager.Instance.GetRallyInfo(p_rallyId);

        InitRacesItem(p_rallyId, m_rallyInfo);

        m_background.RaceName.text = string.Format(TextLocalization.Localize("rally_cup_title"),m_rallyInfo.raceNum);

        //奖杯
        m_awardList.Init(RallyManager.Instance.GetRallyAwardId(p_rallyId, 1));

        // Bought rallies show quit and next; unbought ones show only buy.
        m_quitButton.SetActive(m_rallyInfo.buyState);
        m_buyButton.SetActive(!m_rallyInfo.buyState);
        m_nextButton.SetActive(m_rallyInfo.buyState);
        

        // Used as a child index of m_racePanel, so it must be below the number of children
        // InitRacesItem leaves there.
        int locationIndex = RallyManager.Instance.GetCurrentOpenRaceIndex(p_rallyId);
        if (m_rallyInfo.buyState)
        {
            
            var selectedToggle = m_racePanel.GetChild(locationIndex).GetComponent<Toggle>();
            // Toggle only raises its change event when the value actually changes, so clearing it
            // first makes the selection callbacks run even if this toggle was already on.
            selectedToggle.isOn = false;
            selectedToggle.isOn = true;
        }
        else
        {
            // Unbought items have no race, so the locked button's toggle is selected instead and
            // the background falls back to the cached "tutorial" UI data.
            var frontLockRoToggle = m_racePanel.GetChild(locationIndex).Find("button_locked").GetComponent<Toggle>();
            frontLockRoToggle.isOn = false;
            frontLockRoToggle.isOn = true;
            if (environmentMananager != null)
            {
                var uiData = RRMap.GetCachedUIData("tutorial");
                environmentMananager.SetBackground((uiData.DayTexture), (uiData.NightTexture), (uiData.AlphaTexture));
            }
        }
        StartCoroutine(SetScollRectPos(locationIndex, m_rallyInfo.raceNum));

        bool raceAllChampion = RallyManager.Instance.CheckRallyHasFinished(p_rallyId);
        if (raceAllChampion)
        {
            m_scoreButtonText.text = TextLocalization.Localize("rally_get_award");
        }
        else
        {
            m_scoreButtonText.text = TextLocalization.Localize("rally_score_rank");
        }
    }

    /// <summary>
    /// Reuses existing children as race items and clones child 0 for any extra. For example, with
    /// raceNum 5 and 3 children, 2 clones are added; with raceNum 2 and 3 children, the third child
    /// is hidden. The panel needs at least one child to clone from.
    /// </summary>
    private void InitRacesItem(int p_rallyId, RallyInfoDown p_rallyInfo)
    {
        var tempItem = m_racePanel.GetChild(0).GetComponent<RallyRaceItem>();
        int itemIndex = 0;
        for (; itemIndex < p_rallyInfo.raceNum; itemIndex++)
        {
            RallyRaceItem racItem;
            if (itemIndex < m_racePanel.childCount)
            {
                racItem =  m_racePanel.GetChild(itemIndex).GetComponent<RallyRaceItem>();
                
            }
            else
            {
                racItem = Instantiate(tempItem);
                racItem.transform.SetParent(m_racePanel);
            }
            racItem.gameObject.SetActive(true);
           
            if (p_rallyInfo.buyState)
            {
                // Only bought rallies resolve a Race from rallyData; unbought items get a null
                // race and id 0.
                var race = GameItemContainer.Instance.GetGameItem<Race>(RaceManager.instance.GetNameByID(p_rallyInfo.rallyData[itemIndex].raceId));
                racItem.SetupRace(this, p_rallyId, itemIndex, race, p_rallyInfo.rallyData[itemIndex].raceId);
            }
            else
            {
                racItem.SetupRace(this, p_rallyId, itemIndex, null,0);
            }
            if (itemIndex == 0)
            {
                m_fistRaceItem = racItem;
            }
        }
        for (; itemIndex < m_racePanel.childCount; itemIndex++)
        {
            m_racePanel.GetChild(itemIndex).gameObject.SetActive(false);
        }
        // Forces the horizontal layout now, so child positions are current before the scroll
        // position is computed a frame later.
        m_racePanel.GetComponent<HorizontalLayoutGroup>().SetLayoutHorizontal();

        //set scrollrect
        m_scrollRect.horizontalNormalizedPosition = 0;
    }

    IEnumerator ToggleRaceNextFrame(RaceSelectionComponent p_component, Race p_race)
    {
        // Waits until the end of the frame before untoggling and toggling, so the component is
        // reset only after this frame's other updates.
        yield return new WaitForEndOfFrame();
        p_component.UntoggleRaces();
        p_component.ToggleRace(p_race);
    }

    public void OnSelectRace(Race p_race, int p_raceId)
    {
        StaticData.Race = p_race;
        StaticData.RallyRaceId = p_raceId;
        StaticData.RaceType = RaceType.Rally;

        if (environmentMananager != null)
        {
            RaceUIData uiData = RRMap.GetCachedUIData(p_race.ItemId);
            environmentMananager.SetBackground((uiData.DayTexture), (uiData.NightTexture), (uiData.AlphaTexture));
        }
    }

    public void ToggleRace(Race p_race)
    {
        UnityEngine.Animation animation = GetComponent<UnityEngine.Animation>();
        animation.Play("select_track_in");

        City race_city = GameItemContainer.Instance.GetGameItem<City>(p_race.CityId);
        // A single-race city that is not a bonus maps to key 0; any other city maps to its race
        // count. For example, a city with 3 races maps to key 3.
        int track_count = race_city.NumberOfRaces == 1 && !race_city.IsBonus ? 0 : race_city.NumberOfRaces;

        RaceSelectionComponent targetComponent = trackViewsMapping[track_count];

        StartCoroutine(ToggleRaceNextFrame(targetComponent, p_race));
    }

    public void PlayInAnimation()
    {
        UnityEngine.Animation animation = GetComponent<UnityEngine.Animation>();
        if (animation != null)
        {
            animation.Rewind("select_track_in");
            animation.Play("select_track_in");
        }
    }

    private IEnumerator SetScollRectPos(int locationIndex, int totalCount)
    {
        // In a Unity coroutine, yielding a plain value waits one frame.
        yield return 10;
        // Visible width is the screen width minus the viewport's left inset plus its offsetMax.x,
        // which is negative when there is a right inset.
        float maskWidth = Screen.width - m_scrollRect.viewport.offsetMin.x + m_scrollRect.viewport.offsetMax.x;

        // Takes the first child's preferred width as the width of every item.
        float childWidth = m_scrollRect.content.GetChild(0).GetComponent<LayoutElement>().preferredWidth;

        SetScorllLocation(m_scrollRect.content, maskWidth, childWidth, locationIndex, totalCount);
    }
    /// <summary>
    /// 设置scroll view的坐标
    /// </summary>
    /// <param name="locationIndex">当前定位index</param>
    /// <param name="totalCount">item总数量</param>

    private void SetScorllLocation(RectTransform contentRT, float maskWidth, float childWidth, int locationIndex, int totalCount)
    {
        HorizontalLayoutGroup contentLayoutGroup = contentRT.GetComponent<HorizontalLayoutGroup>();

        float contentWidth = childWidth * totalCount + (totalCount - 1) * contentLayoutGroup.spacing + contentLayoutGroup.padding.left + contentLayoutGroup.padding.right;

        // Half of the overflow, which is the furthest the content may move either way; if nothing
        // overflows, the content is left unshifted.
        float offsetX = (Mathf.Max(contentWidth - maskWidth, 0f)) / 2;
        if (offsetX == 0)
        {
            contentRT.localPosition = new Vector3(0, contentRT.localPosition.y, contentRT.localPosition.z);
            return;
        }
        int m = totalCount / 2;
        float finalPos = (m - locationIndex) * (childWidth + contentLayoutGroup.spacing);
        // With an even count, the middle falls between two items, so the target is moved half a
        // step. For example, with 4 items and index 2, the result is 0*220 - 110 = -110 before
        // clamping.
        if (totalCount % 2 == 0)
        {
             finalPos =(m - locationIndex) * (childWidth + contentLayoutGroup.spacing) - (childWidth + contentLayoutGroup.spacing)/2;
        }
        float posX = Mathf.Clamp(finalPos, offsetX * -1, offsetX);

        contentRT.localPosition = new Vector3(posX, contentRT.localPosition.y, contentRT.localPosition.z);
    }


    private void OnScoreButtonClicked(GameObject go)
    {
        bool isAllChampion = RallyManager.Instance.CheckRallyHasScore(StaticData.RallyId);

        // The score check decides between opening the rank panel and showing a "no score" notice.
        if (isAllChampion)
        {
            var thisAnimation = GetComponent<UIAnimationComponent>();
            thisAnimation.PlayBackward1xAndDeactivate("select_track_out");
            if (m_scoreRankView == null)
            {
                m_scoreRankView = HUIManager.Instance.ShowPanel<RallyScoreRankView>("rally_rank_score");
            }
            m_scoreRankView.gameObject.SetActive(true);

            UIAnimationComponent anim = m_scoreRankView.GetComponent<UIAnimationComponent>();
            anim.PlayForward1x("select_track_in");

            // The title child is optional, so it is animated only when found.
            Transform tran = m_scoreRankView.transform.Find("titlePanel/title");
            if (tran != null)
            {
                tran.gameObject.SetActive(true);
                tran.GetComponent<UIAnimationComponent>().PlayForward1x("title_in");
            }


            m_scoreRankView.Init(StaticData.RallyId);
        }
        else
        {
            DoctorAudio.Play("sfx_ui_entermenu", false);
            HUIManager.Instance.NormalConfirmation(TextLocalization.Localize("rally_no_score"),TextLocalization.Localize("rally_no_score_content"),null);
        }
    }


    private void OnVedioButtonClicked(GameObject go)
    {
      AdvertisementManager.instance.WatchVideo(VideoIdentifier.LeagueTicket, delegate (bool suceess, FreeGiftResource reward) {
          // On success, one league ticket is added locally, and the ticket label is refreshed in
          // the rewards-panel callback.
          if (suceess)
          {
              var p_getRes = new FreeGiftResource();
              p_getRes.items = new FreeGiftItem[]
              {

                  new FreeGiftItem()
                  {
                      id = ItemManager.LEAGUETICKETID,
                      num = 1
                  }
              };
              //获取物品
              ItemManager.Instance.AddItems(p_getRes, DlogMoneyFlowReason.Ads, DlogItemFlowReason.Ads);

              HUIManager.Instance.ShowItemRewardsPanel(p_getRes, () =>
              {
                  m_ticketCount.text = ItemManager.Instance.GetItemCount(ItemManager.LEAGUETICKETID).ToString();
              });
          }
      });
    }

    public void OnNextButtonClicked(GameObject go)
    {
        DoctorAudio.Play("sfx_ui_entermenu", false);
        GoToSelectCar();
    }

    public void OnBuyButtonClicked(GameObject go)
    {
        DoctorAudio.Play("sfx_ui_entermenu", false);

        // Guards against buying a rally that is already bought.
        if (m_rallyInfo.buyState) return;
        
        // Buying needs at least one of item 40050001; the count is checked here and decremented
        // only after the server confirms.
        var itemCount = ItemManager.Instance.GetItemCount(40050001);
        if (itemCount > 0)
        {
            // On confirmation, shows a loading mask, plays the 0.8 s buy animation on the first
            // item and calls AfterAnimShow after the same 0.8 s delay.
            RallyManager.Instance.SendBuyRally(m_rallyInfo.rallyId, HDelegateReference.Build(() =>
            {
                ItemManager.Instance.ChangeItemCount(40050001, -1);
                HUIManager.Instance.ShowLoadingMask();

                m_fistRaceItem.PlayBuyAnim(0.8f);
                Invoke("AfterAnimShow", 0.8f);

            }, this)
            );
        }
        else
        {
            ModalManager.AddModal(TextLocalization.Localize("rally_ticket_not_enough_title"), TextLocalization.Localize("rally_ticket_not_enough_content"));
        }
    }

    /// <summary>
    /// Finishes the buy flow: scales the first item and re-runs Init only if the view is still
    /// active, since an inactive view re-inits in OnEnable anyway. It then clears the loading mask.
    /// </summary>
    private void AfterAnimShow()
    {
        Animation animation = m_fistRaceItem.GetComponent<Animation>();
        animation.Play("ScaleAnim");
        if (gameObject.activeSelf)
        {
            Init();
        }
        HUIManager.Instance.ShowLoadingMask(false, true);
    }

    private void GoToSelectCar()
    {
        // Requests AI opponents first. On success, a race already finished leaves the screen
        // unchanged; otherwise it hides the map objects, plays this view out and brings in car
        // selection.
        RallyManager.Instance.SendGetAIRally(StaticData.RallyId, sucess =>
        {
            if (sucess)
            {
                bool isfinished = RallyManager.Instance.CheckRallyRaceFinished(StaticData.RallyId, StaticData.RallyRaceId);
                if (isfinished)
                {
                    return;
                }

                RRMap.Instance.WorldMap.SetMapMainObjectsActive(false);

                UIAnimationComponent animationRace = GetComponent<UIAnimationComponent>();
                animationRace.PlayBackward1xAndDeactivate("select_track_out");

                RRMap.Instance.WorldMap.CarSelectionView.gameObject.SetActive(true);
                RRMap.Instance.WorldMap.CarSelectionView.SetupCars(string.Empty);

                UIAnimationComponent aniCar = RRMap.Instance.WorldMap.CarSelectionView.GetComponent<UIAnimationComponent>();
                aniCar.PlayForward1x("select_car_in");
            }
            else
            {
                ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("rally_match_player_error"));
            }
        });
    }


    public void OnBackButtonClicked(GameObject go)
    {
        DoctorAudio.Play("sfx_ui_backmenu", false);


        UIAnimationComponent animationRace = GetComponent<UIAnimationComponent>();
        if (animationRace != null)
        {
            // Plays the in animation backward before deactivating, then restores the world map and
            // switches navigation context.
            animationRace.PlayBackward1xAndDeactivate("select_track_in");
        }
        RRMap.Instance.WorldMap.SetMapMainObjectsActive(true);
        RRMap.Instance.WorldMap.CheckCupLock();
        Branevia.HorizonChase.UINavigation.Context.UINavContextManager.Instance.ChangeContext(Branevia.HorizonChase.UINavigation.Context.UINavContextId.WorldMap);
    }


    private void OnQuitButtonClicked(GameObject go)
    {
        DoctorAudio.Play("sfx_ui_entermenu", false);

        string btn = TextLocalization.Localize("quit_race");
        string title = TextLocalization.Localize("confirm_title");
        RallyConfig rallyConfig = RallyManager.Instance.GetConfig(StaticData.RallyId);
        string content = string.Format(TextLocalization.Localize("rally_quit_content"), rallyConfig.RallyName);

        // The reset is sent only after the player confirms, and Init rebuilds the screen with the
        // reset state.
        HUIManager.Instance.ShowConfirmation(btn, title, content, () =>
        {
            RallyManager.Instance.SendResetRally(StaticData.RallyId, () =>
            {
                Init();
            });
        });
    }

    private void OnGotoMainRaceClicked(GameObject go)
    {
        DoctorAudio.Play("sfx_ui_entermenu", false);

        // Runs only if the player accepts the modal; it leaves this screen for the last unlocked
        // race on the world map.
        UnityAction action = () =>
        {
            RRMap.Instance.WorldMap.SetMapMainObjectsActive(false);
            var thisAnimation = GetComponent<UIAnimationComponent>();
            thisAnimation.PlayBackward1xAndDeactivate("select_track_out");
            var lastUnlockRace = UnlockManager.Instance.GetLastUnlockRace();
            RRMap.Instance.WorldMap.BackToRace(lastUnlockRace);
        };

        ModalManager.AddModal(TextLocalization.Localize("tips"),TextLocalization.Localize("rally_ticket_get_content"), action);
    }

    void OnDestroy()
    {
        // Cancels a pending AfterAnimShow from the buy flow so it cannot run after the view is
        // destroyed.
        CancelInvoke();
    }

    /// <summary>
    /// Serializable so that its text references are assigned in the inspector as part of
    /// m_background.
    /// </summary>
    [Serializable]
    private struct SelectedRaceBackground
    {
        public Text RaceName;

        public Text CupName;
    }
}
