/*
 * Drives the arena rally picker. SetupRally fills a horizontal scroll list from ArenaManager's
 * rally configs, then sends the selection through OnItemClicked, which updates the lock tips and
 * the next buttons and scrolls the chosen card into view. The entry button checks the coin and
 * diamond fees before GoCarSelect hands over to the car selection panel on the world map. The rank
 * button requests weekly rankings, and ShowWeekRank swaps this panel for ArenaWeekRankView, whose
 * back button reopens this panel. CloseAnim returns to the world map and deactivates the panel
 * once its intro animation has stopped.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using com.branevia.retroracers.model.item.game.race;

public class ArenaSelectionView : MonoBehaviour {
    [SerializeField]
    private Transform m_rallyPanel;
    [SerializeField]
    private UnityEngine.UI.ScrollRect m_scrollRect;

    [SerializeField]
    private GameObject m_nextButton;
    [SerializeField]
    private GameObject m_entryButton;
    [SerializeField]
    private GameObject m_nextLockBtn;
    [SerializeField]
    private Transform m_weekRank;
    [SerializeField]
    private Transform m_rallyRaceView;

    [SerializeField]
    private GameObject m_rankButton;
    [SerializeField]
    private GameObject m_helpButton;
    [SerializeField]
    private RallyScoreRankView m_scoreRankView;
    [SerializeField]
    private GameObject m_tip;
    [SerializeField]
    private Text m_tipContent;
    [SerializeField]
    private Transform m_mainSpace;

    /// <summary>
    /// Cards for the shown rallies, in rally order; entry i sits at child i + 1 of m_rallyPanel
    /// because child 0 is the hidden template.
    /// </summary>
    private List<ArenaItemComponent> m_items = new List<ArenaItemComponent>();

    private Animation m_animation;

    /// <summary>
    /// Index into m_items of the selected card, not a child index of m_rallyPanel.
    /// </summary>
    private int m_selectIndex;

    private void Awake() {
        UIEventListener.Get(m_nextButton).onClick = OnNextButtonClicked;
        UIEventListener.Get(m_entryButton).onClick = OnEntryButtonClicked;
        UIEventListener.Get(m_rankButton).onClick = OnRankButton;
        UIEventListener.Get(m_helpButton).onClick = OnHelpButton;

        // Rank button visibility is decided once here, not on each enable.
        m_rankButton.SetActive(RaceManager.instance.IsShowArenaRank());

        m_animation = GetComponent<Animation>();
    }

	void OnEnable()
	{
        TutorialManager.Instance.OverTutorial(HTutorialType.Tutorial_Cap_Arena, false, true);
        // The list is rebuilt on every enable, with the first card selected unless StaticData
        // points at an arena rally.
        SetupRally();
        // Wider screens get the main area scaled to 88 percent, and other screens reset it to full
        // size, so the scale never carries over from an earlier enable.
        if ( HResolutionUtil.IsWiderResolution())
        {
            m_mainSpace.localScale = new Vector3(0.88f,0.88f,0.88f);
        }else{
            m_mainSpace.localScale = Vector3.one;
        }
	}

    /// <summary>
    /// Populate the panel with the configured rallies
    /// </summary>
    public void SetupRally( int p_selectIndex = 0) {
        m_selectIndex = p_selectIndex;

        // Child 0 is used only as the clone source and is kept hidden.
        ArenaItemComponent template = m_rallyPanel.GetChild(0).GetComponent<ArenaItemComponent>();
        List<RallyConfig> rallies = ArenaManager.Instance.GetConfigAll();

        template.gameObject.SetActive(false);

        int i;
        m_items.Clear();
        // i runs from 1 to the rally count so that i matches the child index while i - 1 indexes
        // rallies; existing children are reused and missing ones are cloned from the template.
        for (i = 1; i < rallies.Count + 1; i++) {
            ArenaItemComponent f;
            if (m_rallyPanel.childCount > i) {
                f = m_rallyPanel.GetChild(i).GetComponent<ArenaItemComponent>();
            } else {
                f = Object.Instantiate(template) as ArenaItemComponent;
                TransformUtils.SetParent(f.transform, m_rallyPanel);
            }
            f.gameObject.SetActive(true);
            f.SetRallyInfo(rallies[i-1], m_weekRank, transform, i-1);
            m_items.Add(f);
            UIEventListener.Get(f.gameObject).onClick = OnItemClicked;
            UIEventListener.Get(f.gameObject).AddEventID(UnityEngine.EventSystems.EventTriggerType.Drag);
            UIEventListener.Get(f.gameObject).AddEventID(UnityEngine.EventSystems.EventTriggerType.EndDrag);

            // When the player comes back from an arena race, the card of that rally is selected in
            // place of p_selectIndex.
            if (StaticData.RaceType == RaceType.Arena && rallies [i-1].RallyId == StaticData.RallyId)
            {
                m_selectIndex = i-1;
            }
        }
        // i carries on from the first loop, so every child after the last rally card is hidden;
        // e.g. 3 rallies with 5 children shows children 1 to 3 and hides child 4.
        for (; i < m_rallyPanel.childCount; i++) {
            Transform go = m_rallyPanel.GetChild(i);
            go.gameObject.SetActive(false);
        }

        // The + 1 skips the template child.
        GameObject goTemp = m_rallyPanel.GetChild(m_selectIndex + 1).gameObject;
        OnItemClicked(goTemp);

        // The flag is cleared before the popup check so it is acted on only once; the tutorial
        // then waits for the package popup callback instead of showing at once.
        if (ArenaManager.Instance.MapToArena)
        {
            ArenaManager.Instance.MapToArena = false;

            ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.Arena, () => {
                TutorialManager.Instance.TryShowTutorial(HTutorialType.Track_Next_Arena);
            });
            return;
        }
        TutorialManager.Instance.TryShowTutorial(HTutorialType.Track_Next_Arena);
    }

    private IEnumerator SetScollRectPos(int locationIndex, int totalCount)
    {
        // Resumes on a later frame so the layout sizes read below reflect the rebuilt list.
        yield return 10;
        // The first and last cards pin the scroll to its left and right edges; cards in between
        // get a computed content offset.
        if (locationIndex == 0)
        {
            m_scrollRect.horizontalNormalizedPosition = 0f;
            yield break;
        }
        if (locationIndex == totalCount - 1)
        {
            m_scrollRect.horizontalNormalizedPosition = 1f;
            yield break;
        }
        // Viewport width is the screen width less the viewport's left inset, plus its right
        // offset, which is negative for an inset.
        float maskWidth = Screen.width - m_scrollRect.viewport.offsetMin.x + m_scrollRect.viewport.offsetMax.x;
        // All cards are taken to share the first card's preferred width.
        float childWidth = m_scrollRect.content.GetChild(0).GetComponent<LayoutElement>().preferredWidth;

        SetScorllLocation(m_scrollRect.content, maskWidth, childWidth, locationIndex, totalCount);
    }     

    private IEnumerator ToggleRaceNextFrame(RaceSelectionComponent p_component, Race p_race)
    {
        yield return new WaitForEndOfFrame();
        p_component.UntoggleRaces();
        p_component.ToggleRace(p_race);
    }

    public void OnSelectRally(int p_selectIndex){
    }

    /// <summary>
    /// Marks the clicked card selected and clears the rest; a GameObject that is not a card leaves
    /// m_selectIndex unchanged, but the scroll still moves.
    /// </summary>
    private void OnItemClicked(GameObject go) {
        for (int i = 0; i < m_items.Count; i++) {
            if (m_items[i].gameObject == go) {
                m_selectIndex = i;
                m_items [i].SetSelectStatus (true);

                // Lock state and tips are based on StaticData.RallyId, not on the clicked index.
                if (ArenaManager.Instance.CheckArenaUnlock(StaticData.RallyId)) {
                    RallyConfig next = ArenaManager.Instance.GetNextConfig (StaticData.RallyId);
                    // While the current rally is unlocked, the tip appears only when a following
                    // rally exists and is still locked.
                    if (next != null && !ArenaManager.Instance.CheckArenaUnlock (next.RallyId)) {
                        m_tip.SetActive (true);
                        m_tipContent.text = string.Format(TextLocalization.Localize("arena_next_lock"), next.RallyName);
                    } else {
                        m_tip.SetActive (false);
                    }
                    m_nextButton.SetActive (true);
                    m_nextLockBtn.SetActive (false);

                } else {
                    m_tip.SetActive (true);
                    // While the current rally is locked, the tip names the preceding rally, and
                    // the plain next button is replaced by its locked twin.
                    RallyConfig l = ArenaManager.Instance.GetLastConfig (StaticData.RallyId);
                    if (l != null) {
                        m_tipContent.text = string.Format(TextLocalization.Localize ("arena_lock"), l.RallyName);
                    }
                    m_nextButton.SetActive (false);
                    m_nextLockBtn.SetActive (true);
                }

            } else {
                m_items [i].SetSelectStatus (false);
            }
        }
        // clicked race panel postions handler
        
        StartCoroutine (SetScollRectPos (m_selectIndex, m_items.Count));
    }

    public void PlayInAnimation(){
        if(null != m_animation){
            // Rewind before Play restarts the intro from its first frame even if it has already
            // run.
            m_animation.Rewind("select_panel_in");
            m_animation.Play("select_panel_in");
        }
    }

    /// <summary>
    /// Switch to view for car selection.
    /// This is in a seperate panel but defined here because this is what
    /// activates it.
    /// </summary>
    public void OnNextButtonClicked(GameObject go) {
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);
        GoCarSelect ();
    }

    public void OnEntryButtonClicked(GameObject go)
    {
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);

        RallyConfig rc = ArenaManager.Instance.GetConfig (StaticData.RallyId);
        // Both fees must be covered. When short, a coin shortfall is offered first; otherwise the
        // diamond shortfall is offered.
        if (CurrencyManager.Instance.GetCoin () >= rc.EntryCoins
           && CurrencyManager.Instance.GetDiamond () >= rc.EntryDiamonds) {
            GoCarSelect ();
        } else if (CurrencyManager.Instance.GetCoin () < rc.EntryCoins) {
            // The shortfall is passed on, e.g. a 500 coin fee with 300 coins asks for 200; the car
            // panel opens only if the callback reports success.
            CurrencyManager.Instance.NotEnoughCoin (rc.EntryCoins - CurrencyManager.Instance.GetCoin (), 
                (bool success) => {
                if (success) {
                    GoCarSelect ();
                }
            }, false);
        } else {
            CurrencyManager.Instance.NotEnoughDiamond (rc.EntryDiamonds - CurrencyManager.Instance.GetDiamond (), 
                (bool success) => {
                if (success) {
                    GoCarSelect ();
                }
            }, false);
        }
    }

    private void GoCarSelect()
    {
        // The race type is set to Arena before the car panel is set up.
        StaticData.RaceType = RaceType.Arena;

        UIAnimationComponent anim = GetComponent<UIAnimationComponent>();
        anim.PlayBackward1xAndDeactivate("select_panel_out");

        // The car panel is looked up by the child name select_car under the world map; if it or
        // its CarSelectionView is missing, this panel still closes and the map objects are still
        // hidden.
        Transform trans = RRMap.Instance.WorldMap.transform.Find("select_car");
        if (trans != null) {
            CarSelectionView panel = trans.GetComponent<CarSelectionView>();
            if (panel != null) {
                panel.gameObject.SetActive (true);
                panel.SetupCars(string.Empty);
                UIAnimationComponent animPanel = panel.GetComponent<UIAnimationComponent>();
                animPanel.PlayForward1x("select_car_in");
            }
        }
        RRMap.Instance.WorldMap.SetMapMainObjectsActive(false);

        HSDKManager.DlogCustomEventFlow("arena_race_next_btn", "", "", "");
    }

    private void SetScorllLocation(RectTransform contentRT, float maskWidth,
                                   float childWidth, int locationIndex, int totalCount)
    {
        HorizontalLayoutGroup layoutGroup = contentRT.GetComponent<HorizontalLayoutGroup>();

        // Full content width is all cards, plus the gaps between them, plus the horizontal
        // padding.
        float width = childWidth * totalCount
            + (totalCount - 1) * layoutGroup.spacing
            + layoutGroup.padding.left
            + layoutGroup.padding.right;
        // offsetMax is half the overflow beyond the viewport and is the furthest the content may
        // shift either way; content that fits is centred at x = 0.
        float offsetMax = System.Math.Max(width - maskWidth, 0f) / 2;
        if (offsetMax == 0)
        {
            contentRT.localPosition = new Vector3(0, contentRT.localPosition.y, contentRT.localPosition.z);
            return;    
        }
        // The offset moves one card plus spacing for each position away from the middle; an even
        // count subtracts half a step because its centre lies between two cards.
        int middlePos = totalCount / 2;
        float offset = (middlePos - locationIndex) * (childWidth + layoutGroup.spacing);
        if (totalCount % 2 == 0)
        {
            offset = (middlePos - locationIndex) * (childWidth + layoutGroup.spacing)
                - (childWidth + layoutGroup.spacing) / 2;
        }
        // Worked example: 5 cards 200 wide, spacing 20, no padding and a 600 viewport give a width
        // of 1080 and an offsetMax of 240; index 1 gives (2 - 1) * 220 = 220, inside the clamp, so
        // x = 220. With 4 cards, index 1 gives 220 - 110 = 110.
        float realOffset = Mathf.Clamp(offset, offsetMax * (-1), offsetMax);
        Vector3 newPos = new Vector3(realOffset, contentRT.localPosition.y, contentRT.localPosition.z);
        contentRT.localPosition = newPos;
    }

    private IEnumerator TweenToPos(Transform tf, Vector3 targetPos, float time)
    {
        Vector3 speed = (targetPos - tf.localPosition) / time;
        Vector3 orgPos = tf.localPosition;

        float moveTime = 0;
        while (moveTime < time)
        {
            Vector3 deltaPos = speed * Time.deltaTime;
            tf.localPosition += deltaPos;
            moveTime += Time.deltaTime;

            yield return null;
        }
        tf.localPosition = targetPos;
    }

    private void OnRankButton(GameObject go)
    {
        // The rank view opens only when ArenaManager calls back with the RankInfo, through the
        // one-argument ShowWeekRank.
        ArenaManager.Instance.SendGetArenaRank( StaticData.RallyId, 
                                               HDelegateReference.Build<RankInfo>( ShowWeekRank));
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);
        HSDKManager.DlogCustomEventFlow("arena_week_rank_btn", "", "", "");

    }

    private void OnHelpButton(GameObject go) {
        string title = TextLocalization.Localize("rally_rule_title");
        string content = TextLocalization.Localize("rally_rule_content");
        HUIManager.Instance.ShowHelpPanel(title, content);
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);
    }

    private void ShowWeekRank(RankInfo rankInfo)
    {
        ShowWeekRank(rankInfo, StaticData.RallyId);
    }

    public void ShowWeekRank(RankInfo rankInfo, int p_rallyId)
    {
        // This panel plays its exit animation backward at double speed and deactivates while the
        // rank panel opens over it.
        GetComponent<UIAnimationComponent>().PlayBackward2xAndDeactivate("select_panel_out");

        ArenaWeekRankView rank = HUIManager.Instance.ShowPanel<ArenaWeekRankView>("ArenaWeekRankPanel", true);
        Transform title = rank.transform.Find("titlePanel/title");
        // The title child is optional; when present it is activated and animated in.
        if (title != null)
        {
            title.gameObject.SetActive(true);
            title.GetComponent<UIAnimationComponent>().PlayForward1x("title_in");
        }

        rank.GetComponent<UIAnimationComponent>().PlayForward1x("select_panel_in");
        rank.Init(rankInfo, p_rallyId);
    }

    public void CloseAnim()
    {
        // Map objects hidden by GoCarSelect are restored and cup locks are rechecked before
        // navigation returns to the world map.
        RRMap.Instance.WorldMap.SetMapMainObjectsActive(true);
        RRMap.Instance.WorldMap.CheckCupLock();
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_backmenu", false);
        Branevia.HorizonChase.UINavigation.Context.UINavContextManager.Instance.ChangeContext(
            Branevia.HorizonChase.UINavigation.Context.UINavContextId.WorldMap);
        StartCoroutine(HideModalCR());

        HSDKManager.DlogCustomEventFlow("arena_back_btn", "", "", "");
    }

    private IEnumerator HideModalCR()
    {
        // Deactivation waits until the intro animation has stopped, so closing during the intro
        // does not cut it off; the main package popup check comes after.
        while (m_animation.IsPlaying("select_panel_in"))
        {
            yield return null;
        }

        gameObject.SetActive(false);
        ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.Main, null);
    }
}
