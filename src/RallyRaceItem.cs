/*
 * Shows one race slot in the rally race selection list and switches it between a locked and an
 * unlocked layout. SetupRace asks RallyManager whether the race is unlocked, then turns on exactly
 * one of the two button groups and fills it. The first locked slot also starts the
 * PlayRandomRaceAnim coroutine, which cycles track previews until SetupRace runs again and stops
 * it. Toggle changes go through OnToggle or OnLockedToggle, which read the owner, rally and race
 * ids that SetupRace stored, so SetupRace must run before either toggle fires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.game.race.ui;
using Branevia.HorizonChase.UINavigation;
using Branevia.HorizonChase.UINavigation.UIAction;
using UnityEngine.UI;

public class RallyRaceItem : RallyRaceComponent {
    #region Inspector

    [SerializeField]
    private Texture m_minimapTexture;

    [SerializeField]
    private LockedButton m_lockedButton;

    [SerializeField]
    private UnlockedButton m_unlockedButton;

    [SerializeField]
    private GameObject m_nextButton;

    [SerializeField]
    private GameObject m_buyButton;

    [SerializeField]
    private GameObject m_nextButtonLocked;

    [SerializeField]
    private Transform m_cameraTf;

    [SerializeField]
    private Animation m_txtQuestion;

    [SerializeField]
    private GameObject m_openEffect;

    [SerializeField]
    private Text m_txtIndex;

    [SerializeField]
    private Color m_yellowColor;

    [SerializeField]
    private Color m_grayColor;

    [SerializeField]
    private RectTransform m_randomTrackParent;

    [SerializeField]
    private GameObject m_firstInfo;

    #endregion

    #region Fields

    /// <summary>
    /// Can be null, because SetupRace accepts a null race and treats that slot as locked.
    /// </summary>
    private Race m_race;
    private int m_raceId;
    private RallyRaceSelectionView m_owner;
    private int m_rallyId;
    private int m_raceIndex;
    private bool m_playRandomAnim;

    #endregion
    #region Properties

    public override Race race {
        get { return m_race; }
    }

    /// <summary>
    /// Always taken from the unlocked button group, even while the slot shows its locked layout.
    /// </summary>
    public override UINavControl NavControl {
        get { return m_unlockedButton.NavControl; }
    }

    #endregion

    #region Methods

    public void SetupRace(RallyRaceSelectionView p_owner, int p_rallyId, int p_raceIndex, Race p_race, int p_raceId) {
        m_openEffect.SetActive(false);
        // Stopping by name only halts coroutines that were started by name, which is how
        // PlayRandomRaceAnim is started further down in this method.
        StopCoroutine("PlayRandomRaceAnim");
        // If the unlocked group has no parent, the method returns here and keeps the previous
        // race, ids and layout.
        if (m_unlockedButton.Parent == null) {
            return;
        }
        m_race = p_race;
        m_raceId = p_raceId;
        m_owner = p_owner;
        m_rallyId = p_rallyId;
        m_raceIndex = p_raceIndex;
        m_playRandomAnim = false;
        // The slot is locked when there is no race or the rally's unlock check fails; the numeric
        // race id comes from a lookup by the race's ItemId.
        bool locked = p_race == null || !RallyManager.Instance.CheckRallyRaceUnlock(p_rallyId, RaceManager.instance.GetIDByName(p_race.ItemId));
        m_lockedButton.Parent.gameObject.SetActive(locked);
        m_unlockedButton.Parent.gameObject.SetActive(!locked);
        if (locked) {
            Toggle toggle = m_lockedButton.Parent.GetComponent<Toggle>();
            Transform frame = m_lockedButton.Parent.Find("frame_blue");
            Transform locker = m_lockedButton.Parent.Find("locker");
            Transform inner = m_lockedButton.Parent.Find("inner_frame");
            toggle.onValueChanged.AddListener(OnLockedToggle);

            // The displayed index is one-based, so m_raceIndex 0 is shown as race 1.
            m_txtIndex.text = string.Format(TextLocalization.Localize("race_index"), (m_raceIndex + 1));
            if (m_raceIndex == 0) {
                // Setting the toggle off and then on forces onValueChanged(true) even if it was
                // already on, so OnLockedToggle runs and updates the buy and next buttons.
                toggle.isOn = false;
                toggle.isOn = true;
                frame.gameObject.SetActive(true);
                m_lockedButton.UnlockCondition.gameObject.SetActive(false);
                locker.gameObject.SetActive(false);
                inner.gameObject.SetActive(false);
                m_firstInfo.SetActive(true);
                m_txtIndex.color = m_yellowColor;
                m_playRandomAnim = true;
                StartCoroutine("PlayRandomRaceAnim");
            } else {
                toggle.isOn = false;
                frame.gameObject.SetActive(false);
                m_lockedButton.UnlockCondition.gameObject.SetActive(true);
                //unlock condition
                m_lockedButton.UnlockCondition.text = string.Format(TextLocalization.Localize("rally_race_unlock_condition"), 5.ToString());
                locker.gameObject.SetActive(true);
                inner.gameObject.SetActive(true);
                m_firstInfo.SetActive(false);
                m_txtIndex.color = m_grayColor;
            }
        } else {
            // The unlocked layout uses the Toggle on this GameObject. Removing the listener before
            // adding it keeps repeated SetupRace calls from registering OnToggle twice.
            Toggle toggle = GetComponent<Toggle>();
            toggle.onValueChanged.RemoveListener(OnToggle);
            toggle.onValueChanged.AddListener(OnToggle);
            // Starts the slot in its unselected look by hiding the frame and next markers.
            OnToggle(false);

            RallyRaceInfo raceInfo = RallyManager.Instance.GetRaceInfo(p_rallyId, RaceManager.instance.GetIDByName(p_race.ItemId));
            // If the rally has no stored info for this race, a new RallyRaceInfo holding only the
            // race id is used, so the panels below show its default values.
            if (raceInfo == null) {
                raceInfo = new RallyRaceInfo();
                raceInfo.raceId = RaceManager.instance.GetIDByName(p_race.ItemId);
            }
            RaceUIData uiData = RRMap.GetCachedUIData(p_race.ItemId);
            // The new-race flag is shown only when the stored best position is 0.
            bool showNewFlag = raceInfo.position.Equals(0);
            m_unlockedButton.NewRaceFlag.gameObject.SetActive(showNewFlag);
            // conditions
            m_unlockedButton.Conditions.SetConditions(HCacheManager.Instance.GetWeather(uiData.EnvironmentAnimation));
            // race information
            m_unlockedButton.RaceInfo.SetRaceInformation(p_race.NumberOfLaps, p_race.RaceDistance);
            // score information
            int total = p_race.TokenPrize + p_race.NumberOfCoins + 10;
            m_unlockedButton.ScoreInfo.SetScore(false, raceInfo.score, total);
            // best result information
            m_unlockedButton.BestResultInfo.SetBestInformation(raceInfo.position, raceInfo.realTime);

            // track renderer
            SetupTrackRenderer(
                    m_unlockedButton.TrackParent,
                p_race.MinimapPoints,
                m_minimapTexture,
                p_race.MinimapRotation, p_race.RaceDistance, p_race.FinishLinePercentage);
        }
    }

    /// <summary>
    /// Runs as long as the list has races and stops only through StopCoroutine in SetupRace. Race
    /// ids the item container cannot resolve are skipped. Each preview is shown for 0.5 s and then
    /// hidden before the next one appears.
    /// </summary>
    IEnumerator PlayRandomRaceAnim() {
        List<string> raceIdList = RallyManager.Instance.GetFirstRandomRaceIds();
        Dictionary<string, GameObject> raceObjs = new Dictionary<string, GameObject>();
        List<Race> raceList = new List<Race>();
        foreach (string raceId in raceIdList) {
            Race race = GameItemContainer.Instance.GetGameItem<Race>(raceId);
            if (race == null) {
                continue;
            }
            raceList.Add(race);
        }

        // prepare
        for (int i = 0; i < m_randomTrackParent.childCount; i++) {
            Transform child = m_randomTrackParent.GetChild(i);
            // Every existing preview under the parent is hidden and indexed by its GameObject
            // name, which is the race ItemId given to previews created below.
            if (child.gameObject.activeSelf) {
                child.gameObject.SetActive(false);
            }
            // Dictionary.Add throws if two children share a name.
            raceObjs.Add(child.name, child.gameObject);
        }

        int index = 0;
        // The list never shrinks, so this loop does not end on its own. An empty list skips it and
        // the coroutine finishes at once.
        while (raceList.Count > 0) {
            // The index wraps after the last race: with 3 races it runs 0, 1, 2, then returns to
            // 0.
            Race race = raceList[index++];
            {
                GameObject curObj;
                if (raceObjs.ContainsKey(race.ItemId)) {
                    curObj = raceObjs[race.ItemId];
                }
                else {

                    // A preview missing from the parent is created once and stored under the race
                    // ItemId, so later passes reuse it.
                    curObj = AddTrackRenderer(
                    m_randomTrackParent,
                    race.MinimapPoints,
                    m_minimapTexture,
                    race.MinimapRotation,
                    race.RaceDistance,
                    race.FinishLinePercentage
                    );
                    curObj.name = race.ItemId;
                    raceObjs.Add(race.ItemId, curObj);
                }

                curObj.SetActive(true);
                yield return new WaitForSeconds(0.5f);
                curObj.SetActive(false);
            }
            if (index >= raceList.Count) {
                index = 0;
            }
        }
    }

    public void PlayBuyAnim(float animTime) {
        StartCoroutine(PlayOpenAnim(animTime));
    }

    IEnumerator PlayOpenAnim(float animTime) {
        m_openEffect.SetActive(false);
        // Turning the effect off and then on makes it activate again even if it was already
        // active.
        m_openEffect.SetActive(true);
        m_firstInfo.gameObject.SetActive(false);
        // Nothing follows the wait, so the coroutine simply ends after animTime.
        yield return new WaitForSeconds(animTime);
    }

    /// <summary>
    /// On select, both branches report the race to the owner. A finished race shows the locked next
    /// button and an unfinished one shows the active next button. On deselect, the children at
    /// raceParent/frame_blue and raceParent/next must exist, or Find returns null and the SetActive
    /// call throws.
    /// </summary>
    private void OnToggle(bool p_toggle) {
        if (p_toggle) {
            bool finished = RallyManager.Instance.CheckRallyRaceFinished(m_rallyId, m_raceId);
            if (finished) {
                m_nextButton.gameObject.SetActive(false);
                m_nextButtonLocked.gameObject.SetActive(true);
                m_owner.OnSelectRace(m_race, m_raceId);
            }
            else {
                m_nextButton.gameObject.SetActive(true);
                m_nextButtonLocked.gameObject.SetActive(false);
                m_owner.OnSelectRace(m_race, m_raceId);
            }
        }
        else {
            Transform mark = transform.Find("raceParent/frame_blue");
            mark.gameObject.SetActive(false);
            Transform next = transform.Find("raceParent/next");
            next.gameObject.SetActive(false);
            m_nextButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only a selection has an effect. The choice depends on the stored m_raceId, not the slot
    /// index: id 0 shows the buy button, and any other id shows the locked next button.
    /// </summary>
    private void OnLockedToggle(bool p_toggle) {
        if (p_toggle) {
            if (m_raceId == 0) {
                m_buyButton.SetActive(true);
                m_nextButtonLocked.SetActive(false);
            }
            else {
                m_buyButton.SetActive(false);
                m_nextButtonLocked.SetActive(true);
            }
        }
    }

    #endregion

    #region Subclasses

    /// <summary>
    /// Both structs are serializable so that each button group's references appear together in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    struct LockedButton {
        public RectTransform Parent;
        public Text UnlockCondition;
    }

    [System.Serializable]
    struct UnlockedButton {
        public RectTransform Parent;
        public RectTransform NewRaceFlag;
        public RectTransform TrackParent;
        public UINavControl NavControl;
        public ConditionIcons Conditions;
        public RaceInformation RaceInfo;
        public ScoreInformation ScoreInfo;
        public BestInformation BestResultInfo;
    }
    #endregion

    void Start() {
    }

    void Update() {
    }
}
