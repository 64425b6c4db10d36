/*
 * Drives the ladder-match result screen. Init, given the race outcome, fills the player and
 * opponent panels from LadderManager's start and end info, spawns both car models, starts the
 * opponent's random speech bubbles and launches PlayIntegralChangeAnim. That coroutine steps the
 * rank progress bar and then slides the bottom bar in through BottomBarAnim, which chains the
 * package, task and trial-car popups. The two car cameras are switched off while those popups are
 * open and back on in their callbacks. OnEnable turns scene fog off and OnDisable restores the
 * saved value and destroys the spawned cars, so the two must stay paired.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Branevia.DoctorAudio;

public class LadderResultView : MonoBehaviour {
    /// <summary>
    /// Groups the three labels for the player's total race time, filled once in Start.
    /// </summary>
    [System.Serializable]
    public struct TimeFields
    {
        public Text txtMinutes;
        public Text txtSeconds;
        public Text txtMillis;
    }
    [SerializeField]
    Text m_txtName;
    [SerializeField]
    Text m_entryFee;

    [SerializeField]
    Text m_leftLevel;
    [SerializeField]
    Text m_leftPoint;
    [SerializeField]
    RawImage m_leftAvatar;
    [SerializeField]
    Text m_leftName;

    [SerializeField]
    Text m_rightLevel;
    [SerializeField]
    Text m_rightPoint;
    [SerializeField]
    RawImage m_rightAvatar;
    [SerializeField]
    Text m_rightName;

    [SerializeField]
    GameObject m_btnBack;
    [SerializeField]
    GameObject m_btnRetry;
    [SerializeField]
    GameObject m_btnMatch;
    [SerializeField]
    GameObject m_btnShare;
    [SerializeField]
    GameObject m_btnChangeRoom;

    [SerializeField]
    RectTransform m_bottomBar;

    [SerializeField]
    Image m_leftState;
    [SerializeField]
    Image m_rightState;

    [SerializeField]
    TimeFields m_txtTime;

    /// <summary>
    /// Last lines shown in the player and enemy speech bubbles, passed to the share view; they stay
    /// null until a bubble has appeared.
    /// </summary>
    string m_last_userword = null;
	string m_last_enemyword = null;

    [SerializeField]
    private RawImage m_image_user;
    [SerializeField]
    private Text m_text_userName;
    [SerializeField]
    private Text m_text_useInfo;

    [SerializeField]
    GameObject m_btnSpeech;
    [SerializeField]
    GameObject m_speechParent;

    [SerializeField]
    GameObject m_leftWordParent;
    [SerializeField]
    Text m_leftWord;

    [SerializeField]
    GameObject m_rightWordParent;
    [SerializeField]
    Text m_rightWord;

    [SerializeField]
    Transform m_speechPanel;

    /// <summary>
    /// Set by Init and read later to pick which info the score changes come from, the enemy speech
    /// interval and odds, and whether the post-animation trial-car and god-car logic runs.
    /// </summary>
    bool m_iWin = false;
    /// <summary>
    /// Used as the exclusive upper bound of an integer Random.Range, so enemy speech keys run from
    /// 1 to 4.
    /// </summary>
    int SPEECH_COUNT = 5;
    /// <summary>
    /// Time.time when Init ran; StartEnemySpeech stops repeating once more than 15 seconds have
    /// passed since this.
    /// </summary>
    float aiSpeechStartTime;

    [SerializeField]
    private Transform m_leftCarPos;
    [SerializeField]
    private Transform m_rightCarPos;

    /// <summary>
    /// Passed to AddCarEffect for every car model spawned by CreateCarModal.
    /// </summary>
    [SerializeField]
    private float m_car_size_rate = 0.477f;

    [SerializeField]
    GameObject m_btn_CloseSpeechButtons = null;

    /// <summary>
    /// Spawned car instances, owned by this view and destroyed in OnDisable.
    /// </summary>
    GameObject m_playerCarGo;
    GameObject m_enemyCarGo;
    [SerializeField]
    Camera m_carCamera_left;
    [SerializeField]
    Camera m_carCamera_right;

    [SerializeField]
    private GameObject m_button_god_car;

    [SerializeField]
    private Text m_progress1;
    [SerializeField]
    private Text m_progress2;

    [SerializeField]
    private Image m_imgProgress;
    [SerializeField]
    private Image m_ladderIcon;

    /// <summary>
    /// Bounds the visible part of the progress image: a 0..1 ratio r becomes r * (0.935 - 0.068) +
    /// 0.068, so r = 0.5 gives a fill of 0.5015.
    /// </summary>
    private float m_progressMax = 0.935f;
    private float m_progressMin = 0.068f;

    /// <summary>
    /// Set by SetNeedGodCarButton and read by OnButtonGodCarClick to pick which offer panel to
    /// open.
    /// </summary>
    private int m_carPackageId;
    private LadderStartDown m_startInfo;
    private LadderEndDown m_endInfo;

    /// <summary>
    /// Fog state saved in OnEnable so OnDisable can put it back.
    /// </summary>
    private bool m_fogFlag;

    /// <summary>
    /// Wires every button to its handler, shows the race time and player identity, and hides the
    /// retry and god-car buttons.
    /// </summary>
    void Start()
    {
        UIEventListener.Get(m_btnBack).onClick = OnBackClicked;
        UIEventListener.Get(m_btnMatch).onClick = OnRematchClicked;
        UIEventListener.Get(m_btnShare).onClick = OnShareClicked;
        UIEventListener.Get(m_btnChangeRoom).onClick = OnChangeRoomClicked;
		UIEventListener.Get(m_btnSpeech).onClick = OnMySpeechBtnClicked;
		UIEventListener.Get(m_btn_CloseSpeechButtons).onClick = OnCloseSpeechBtnClicked;

        UIEventListener.Get(m_button_god_car).onClick = OnButtonGodCarClick;
        m_btnRetry.SetActive(false);

        PlayerCar playerCar = RRApplication.Instance.Game.PlayerCar;
        // TotalTime is in seconds; for 83.456 the labels read 01', 23'' and 45, since 456 ms / 10
        // = 45. Minutes is only the minutes component of the TimeSpan.
        var timeOffset = System.TimeSpan.FromSeconds(playerCar.LapTimes.TotalTime);
        m_txtTime.txtMinutes.text = string.Format("{0:00}'", timeOffset.Minutes);
        m_txtTime.txtSeconds.text = string.Format("{0:00}''", timeOffset.Seconds);
        m_txtTime.txtMillis.text = string.Format("{0:00}", timeOffset.Milliseconds/10);

		SpriteHelper.SetPhoto(m_image_user,HAccountManager.Instance.Avatar);
		m_text_userName.text = HAccountManager.Instance.Nickname;

        // Hidden here; only BottomBarAnim after a loss, or OnGodCarFinish, can show it again
        // through SetNeedGodCarButton.
        m_button_god_car.SetActive(false);
    }

    /// <summary>
    /// Saves and clears scene fog while the result screen is shown; OnDisable restores it.
    /// </summary>
    void OnEnable()
    {
        m_fogFlag = RenderSettings.fog;
        RenderSettings.fog = false;
    }

    /// <summary>
    /// Must run after LadderManager holds both StartInfo and EndInfo for this match, because every
    /// score label and the progress animation read them.
    /// </summary>
    public void Init(bool win)
    {
        m_iWin = win;

        m_startInfo = LadderManager.Instance.StartInfo;
        m_endInfo = LadderManager.Instance.EndInfo;

        RRApplication.Instance.Game.NotifyResultsShown();

        m_txtName.text = string.Empty;
        m_leftName.text = HAccountManager.Instance.Nickname;
        SpriteHelper.SetPhoto(m_leftAvatar, HAccountManager.Instance.Avatar);

        PlayerBaceInfo aiInfo = m_startInfo.info;
        m_rightName.text = aiInfo.nickname;
        SpriteHelper.SetPhoto(m_rightAvatar, aiInfo.avatar);

		m_btnSpeech.SetActive(true);
		m_speechParent.SetActive(false);
		m_leftWordParent.SetActive(false);

        // A win takes its score changes from EndInfo and a loss from StartInfo; the labels are
        // built the same way in both branches.
        if (win)
        {
            
            string powerChangeStr = "";
            string honorChangeStr = "";
            // Gives the change an explicit sign: 12 becomes "+12", while -5 already prints as
            // "-5".
            if (m_endInfo.userIntegralChange >= 0)
            {
                powerChangeStr = "+" + m_endInfo.userIntegralChange;
            }
            else
            {
                powerChangeStr = m_endInfo.userIntegralChange.ToString();
            }

            if (m_endInfo.userHonorChange >= 0)
            {
                honorChangeStr = "+" + m_endInfo.userHonorChange;
            }
            else
            {
                honorChangeStr = m_endInfo.userHonorChange.ToString();
            }

            // MyInfo already holds the post-race value, so the change is subtracted to show the
            // old score followed by the change: integral 1030 with change +30 gives ":1000 +30".
            m_leftPoint.text = TextLocalization.Localize("ladder_integral") + ":" + (LadderManager.Instance.MyInfo.integral - m_endInfo.userIntegralChange) + " <color=#3DFFFFFF>" + powerChangeStr + "</color>";
            m_leftPoint.text += "\n" + TextLocalization.Localize("ladder_honor") + ":" + (LadderManager.Instance.MyInfo.weekHonor - m_endInfo.userHonorChange) + " <color=#3DFFFFFF>" + honorChangeStr + "</color>";

            string aiChange = m_endInfo.aiIntegralChange >= 0 ? "+" + m_endInfo.aiIntegralChange : m_endInfo.aiIntegralChange.ToString();
            // The opponent line shows its start integral followed by its signed change, coloured
            // like the player's.
            m_rightPoint.text = TextLocalization.Localize("ladder_integral") + ":" + m_startInfo.aiIntegral + " <color=#3DFFFFFF>" + aiChange + "</color>";

            m_leftState.sprite = SpriteHelper.LoadSprite("common", "ICON_RALLY_WINNER");
            m_rightState.sprite = SpriteHelper.LoadSprite("common", "ICON_RALLY_LOSER");

            if (ShareManager.I.IsShareArenaGame())
            {
                m_btnShare.gameObject.SetActive(true);
            } 
            else
            {
                m_btnShare.gameObject.SetActive(false);
            }
        }
        else
        {
            string powerChangeStr = "";
            string honorChangeStr = "";
            if (m_startInfo.userIntegralChange >= 0)
            {
                powerChangeStr = "+" + m_startInfo.userIntegralChange;
            }
            else
            {
                powerChangeStr = m_startInfo.userIntegralChange.ToString();
            }

            if (m_startInfo.userHonorChange >= 0)
            {
                honorChangeStr = "+" + m_startInfo.userHonorChange;
            }
            else
            {
                honorChangeStr = m_startInfo.userHonorChange.ToString();
            }

            m_leftPoint.text = TextLocalization.Localize("ladder_integral") + ":" + (LadderManager.Instance.MyInfo.integral - m_startInfo.userIntegralChange) + " <color=#3DFFFFFF>" + powerChangeStr + "</color>";
            m_leftPoint.text += "\n" + TextLocalization.Localize("ladder_honor") + ":" + (LadderManager.Instance.MyInfo.weekHonor - m_startInfo.userHonorChange) + " <color=#3DFFFFFF>" + honorChangeStr + "</color>";

            string aiChange = m_startInfo.aiIntegralChange >= 0 ? "+" + m_startInfo.aiIntegralChange : m_startInfo.aiIntegralChange.ToString();
            m_rightPoint.text = TextLocalization.Localize("ladder_integral") + ":" + m_startInfo.aiIntegral + " <color=#3DFFFFFF>" + aiChange + "</color>";

            m_leftState.sprite = SpriteHelper.LoadSprite("common", "ICON_RALLY_LOSER");
            m_rightState.sprite = SpriteHelper.LoadSprite("common", "ICON_RALLY_WINNER");

            m_btnShare.gameObject.SetActive(false);
        }

        // The winner and loser sprites can differ in size, so each image is resized to its new
        // sprite.
        m_leftState.SetNativeSize();
        m_rightState.SetNativeSize();

        InitCarModel();
		InitSpeechButtons();
		aiSpeechStartTime = Time.time;

        // Enemy speech is checked every 5 seconds after a player win and every 2.2 seconds after a
        // loss.
        float speechInterval = m_iWin ? 5f : 2.2f;

		// Called by method name, so renaming StartEnemySpeech would silently stop the enemy
		// speech.
		InvokeRepeating("StartEnemySpeech", 0f, speechInterval);

        // Same source choice as the labels above: StartInfo for a loss, EndInfo for a win.
        int integralChange = m_startInfo.userIntegralChange;
        int honorChange = m_startInfo.userHonorChange;

        if (m_iWin)
        {
            integralChange = m_endInfo.userIntegralChange;
            honorChange = m_endInfo.userHonorChange;
        }

        // Passes the post-race integral; the coroutine subtracts the change itself to find where
        // to start counting.
        StartCoroutine(PlayIntegralChangeAnim(LadderManager.Instance.MyInfo.integral, integralChange));

        if (m_iWin)
        {
            DlogPauseCollectionHelper.Register("arena_win_pause"); 
        }
        else
        {
            DlogPauseCollectionHelper.Register("arena_lose_pause");
        }
        HSDKManager.DlogCustomEventFlow("ladder_get_honor", honorChange.ToString(), string.Empty, string.Empty);
    }

    /// <summary>
    /// Counts the score toward its new value one point per frame. Within one phase it just counts.
    /// On a phase rise it counts up to the new phase's threshold, plays an effect, swaps the icon
    /// and refills the bar from empty over 1.5 seconds. On a drop it counts down to the old phase's
    /// threshold, plays an effect, swaps the icon and jumps to the final value. It always finishes
    /// by sliding in the bottom bar.
    /// </summary>
    IEnumerator PlayIntegralChangeAnim(int afterIntegral, int changeIntegral)
    {
        int orgIntegral = afterIntegral - changeIntegral;

        LadderConfig orgConfig = LadderManager.Instance.GetConfigByIntegral(orgIntegral);
        LadderConfig afterConfig = LadderManager.Instance.GetConfigByIntegral((orgIntegral + changeIntegral));

        // A null result means the original phase has no phase above it, so only the raw score is
        // shown and the bar is hidden.
        LadderConfig orgNextConfig = LadderManager.Instance.GetConfig(orgConfig.phase + 1);

        if (orgNextConfig != null)
        {
            m_progress1.text = m_progress2.text = orgIntegral + "/" + orgNextConfig.integral;
            m_imgProgress.gameObject.SetActive(true);

            // With 150 points and a next threshold of 200 the ratio is 0.75, giving a fill of 0.75
            // * 0.867 + 0.068 = 0.71825.
            float percent = (orgIntegral) * 1f / orgNextConfig.integral;
            m_imgProgress.fillAmount = percent * (m_progressMax - m_progressMin) + m_progressMin;
        }
        else
        {
            m_progress1.text = m_progress2.text = orgIntegral + "";
            m_imgProgress.gameObject.SetActive(false);
        }
        m_ladderIcon.sprite = SpriteHelper.LoadSprite("ladder", ("phase_icon_" + orgConfig.phase));
        m_ladderIcon.SetNativeSize();

        // Waits one frame so the starting state is drawn before counting begins.
        yield return null;

        if (orgConfig.phase == afterConfig.phase)
        {
            // One point per frame, so a change of 30 takes 30 frames whatever its sign.
            for (int i = 0; i < Mathf.Abs(changeIntegral); i++)
            {
                //显示最大值
                if (orgNextConfig == null)
                {
                    if (changeIntegral > 0)
                    {
                        m_progress1.text = m_progress2.text = (orgIntegral + i + 1).ToString();
                    }
                    else
                    {
                        m_progress1.text = m_progress2.text = (orgIntegral - i - 1).ToString();
                    }
                    m_imgProgress.gameObject.SetActive(false);
                }
                else
                {
                    int showIntegral = orgIntegral;
                    if (changeIntegral > 0)
                    {
                        showIntegral = (orgIntegral + i + 1);
                    }
                    else
                    {
                        showIntegral = (orgIntegral - i - 1);
                    }

                    m_progress1.text = m_progress2.text = showIntegral + "/" + orgNextConfig.integral;
                    m_imgProgress.gameObject.SetActive(true);

                    float percent = (showIntegral) * 1f / orgNextConfig.integral;
                    m_imgProgress.fillAmount = percent * (m_progressMax - m_progressMin) + m_progressMin;
                }
                yield return null;
            }
        }
        else if (afterConfig.phase > orgConfig.phase)
        {
            // Counts only up to the new phase's threshold; with 190 points and a threshold of 200
            // that is 10 frames, and the rest of the gain appears once the bar refills.
            int animCount = afterConfig.integral - orgIntegral;
            for (int i = 0; i < animCount; i++)
            {
                m_progress1.text = m_progress2.text = (orgIntegral + i + 1) + "/" + orgNextConfig.integral;
                m_imgProgress.gameObject.SetActive(true);

                float percent = (orgIntegral + i + 1) * 1f / orgNextConfig.integral;
                m_imgProgress.fillAmount = percent * (m_progressMax - m_progressMin) + m_progressMin;
                yield return null;
			}

			GameObject effectGo = HUIManager.Instance.LoadEffect("duanwei_shengji",m_imgProgress.transform.parent);
			effectGo.SetActive(true);

            m_ladderIcon.sprite = SpriteHelper.LoadSprite("ladder", ("phase_icon_" + afterConfig.phase));
            m_ladderIcon.SetNativeSize();

            // Holds the full bar with the new icon for half a second, empties it, then waits one
            // more second before the effect is hidden.
            yield return new WaitForSeconds(0.5f);

            m_imgProgress.fillAmount = 0;

            yield return new WaitForSeconds(1f);

			effectGo.SetActive(false);

            LadderConfig afterNextConfig = LadderManager.Instance.GetConfig(afterConfig.phase + 1);

            if (afterNextConfig != null)
            {
                m_progress1.text = m_progress2.text = (orgIntegral + changeIntegral) + "/" + afterNextConfig.integral;
                m_imgProgress.gameObject.SetActive(true);

                float percent = (orgIntegral + changeIntegral) * 1f / afterNextConfig.integral;
                float finalProcess = percent * (m_progressMax - m_progressMin) + m_progressMin;

                m_imgProgress.fillAmount = 0;
                float upTotalTime = 1.5f;
                float animTime = 0f;

                // Linear rise from empty so the bar reaches finalProcess at 1.5 seconds, clamped
                // on frames that overshoot; the fill afterwards sets the exact end value.
                float speed = finalProcess / upTotalTime;
                while (animTime < upTotalTime)
                {
                    animTime += Time.deltaTime;

                    float curProgress = speed * animTime;

                    if (curProgress < finalProcess)
                    {
                        m_imgProgress.fillAmount = curProgress;
                    }
                    else
                    {
                        m_imgProgress.fillAmount = finalProcess;
                    }
                    yield return null;
                }
                m_imgProgress.fillAmount = finalProcess;

            }
            else
            {
                m_progress1.text = m_progress2.text = (orgIntegral + changeIntegral) + "";
                m_imgProgress.gameObject.SetActive(false);
            }
            
            // Records the phase rise with the old phase and the total game count.
            HSDKManager.DlogCustomEventFlow("ladder_phase_up", orgConfig.phase.ToString(), LadderManager.Instance.MyInfo.gameTotal.ToString(), string.Empty);
        }
        else
        {
            // Counts down only to the old phase's threshold; with 205 points, a threshold of 200
            // and a change of -10 that is 5 frames, and the final 195 appears after the effect.
            int animCount = orgIntegral - orgConfig.integral;
            for (int i = 0; i < animCount; i++)
            {
                if (orgNextConfig == null)
                {
                    m_progress1.text = m_progress2.text = (orgIntegral - i - 1).ToString();
                    m_imgProgress.gameObject.SetActive(false);
                    yield return null;
                    continue;
                }
                m_progress1.text = m_progress2.text = (orgIntegral - i - 1) + "/" + orgNextConfig.integral;
                m_imgProgress.gameObject.SetActive(true);

                float percent = (orgIntegral - i - 1) * 1f / orgNextConfig.integral;
                m_imgProgress.fillAmount = percent * (m_progressMax - m_progressMin) + m_progressMin;

                yield return null;
            }

			GameObject effectGo = HUIManager.Instance.LoadEffect("duanwei_jiangji",m_imgProgress.transform.parent);
			effectGo.SetActive(true);

		    m_ladderIcon.sprite = SpriteHelper.LoadSprite("ladder", ("phase_icon_" + afterConfig.phase));
            m_ladderIcon.SetNativeSize();

            yield return new WaitForSeconds(1.5f);

			effectGo.SetActive(false);

            // After a drop the old phase's threshold is the denominator, so the example ends at
            // 195/200 with fill 0.975 * 0.867 + 0.068.
            m_progress1.text = m_progress2.text = (orgIntegral + changeIntegral) + "/" + orgConfig.integral;
            m_imgProgress.gameObject.SetActive(true);

            float percentAfter = (orgIntegral + changeIntegral) * 1f / orgConfig.integral;
            m_imgProgress.fillAmount = percentAfter * (m_progressMax - m_progressMin) + m_progressMin;
        }

        yield return new WaitForSeconds(0.1f);

        // Slides the bottom bar from 336 units below its rest position up to 0 in a quarter
        // second.
        StartCoroutine(BottomBarAnim(m_bottomBar, new Vector2(0f, -336f), new Vector2(0f, 0f), 0.25f));
    }

    /// <summary>
    /// Shows the god-car button only when the player does not own the opponent's car and that car's
    /// package id is one of the listed ids. Id 89010023 also requires owning car 10190. Each
    /// showing is logged with the car id.
    /// </summary>
    void SetNeedGodCarButton()
    {
        int carId = CarConfigManager.Instance.GetIntId(RRApplication.Instance.Game.LadderEnemyCarId);
        if (!CarConfigManager.Instance.HasCar(carId))
        {
            m_carPackageId = ActivityManager.instance.GetCarPackageId(carId);
            if (m_carPackageId > 0)
            {
                if (m_carPackageId == 89010008
                    || m_carPackageId == 89010005 || m_carPackageId == 89010007
                    || m_carPackageId == 89010014)
                {
                    m_button_god_car.SetActive(true);
                    HSDKManager.DlogCustomEventFlow("arena_enemy_car_show", carId.ToString(), string.Empty, string.Empty);
                }
                else if (m_carPackageId == 89010023 && CarConfigManager.Instance.HasCar(10190))
                {
                    m_button_god_car.SetActive(true);
                    HSDKManager.DlogCustomEventFlow("arena_enemy_car_show", carId.ToString(), string.Empty, string.Empty);
                }
                else
                {
                    m_button_god_car.SetActive(false);
                }
            }
            else
            {
                m_button_god_car.SetActive(false);
            }
        }
        else
        {
            m_button_god_car.SetActive(false);
        }
    }

    /// <summary>
    /// Maps each package id to its offer panel. The car cameras are off while that panel is open,
    /// and OnGodCarFinish turns them back on.
    /// </summary>
    void OnButtonGodCarClick(GameObject go)
    {
        SetCarCameraActive(false);
        if (m_carPackageId == 89010008)
        {
            HUIManager.Instance.ShowVipPopupView(new System.Action(OnGodCarFinish));
        }
        else if (m_carPackageId == 89010007)
        {
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Royal, new System.Action(OnGodCarFinish));
        }
        else if (m_carPackageId == 89010023)
        {
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Enzo, new System.Action(OnGodCarFinish));
        }
        else if (m_carPackageId == 89010005)
        {
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Infinity, new System.Action(OnGodCarFinish));
        }
        else if (m_carPackageId == 89010014)
        {
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Fury, new System.Action(OnGodCarFinish));
        }
    }

    void OnGodCarFinish()
    {
        // Checks again on return, so the button hides if the opponent's car is now owned.
        SetCarCameraActive(true);
        SetNeedGodCarButton();
    }

	/// <summary>
	/// Once 15 seconds have passed the repeat is cancelled, but this call still runs.
	/// StartCoroutine cannot run on an inactive object, so the coroutine is only started while the
	/// view is active in the hierarchy.
	/// </summary>
	void StartEnemySpeech()
	{
		if(Time.time - aiSpeechStartTime > 15f)
		{
			CancelInvoke ("StartEnemySpeech");
		}
		if (gameObject.activeInHierarchy) {
            StartCoroutine(InitEnemySpeech());
		}

	}

	IEnumerator InitEnemySpeech()
	{
        // Each tick speaks with 40% odds when the enemy won and 20% when it lost.
        bool enemyWin = !m_iWin;
        yield return null;
		float ran = Random.Range (0f, 1f);
        bool say = false;
        if (enemyWin && ran < 0.4)
        {
            say = true;
        }
        else if(!enemyWin && ran < 0.2)
        {
            say = true;
        }

        if (say)
        {
			// Integer Random.Range excludes its maximum, so the key ends in 1 through SPEECH_COUNT
			// - 1.
			m_rightWord.text = TextLocalization.Localize ("arena_speech_text_" + Random.Range (1, SPEECH_COUNT));
			m_rightWordParent.SetActive (true);
			m_last_enemyword = m_rightWord.text;
			// The bubble is hidden after 2 seconds by name, through HidRightWord.
			Invoke ("HidRightWord", 2);
		}
	}

	/// <summary>
	/// Each child of the speech panel becomes a clickable phrase, and its GameObject name is the
	/// suffix of the localization key read in OnSpeechBtnItemClicked.
	/// </summary>
	void InitSpeechButtons()
	{
		for (int i = 0; i < m_speechPanel.childCount; i++) 
		{
			UIEventListener.Get (m_speechPanel.GetChild (i).gameObject).onClick = OnSpeechBtnItemClicked;
		}
	}

	void OnSpeechBtnItemClicked(GameObject go)
	{
		m_speechParent.SetActive (false);
		m_leftWord.text = TextLocalization.Localize ("arena_speech_text_" + go.name);
        DoctorAudio.Play("sfx_ui_entermenu", false);
		m_leftWordParent.SetActive (true);
		m_last_userword = m_leftWord.text;
		// HidLeftWord runs 2 seconds later and also shows the speech button again, which
		// OnMySpeechBtnClicked hid.
		Invoke ("HidLeftWord", 2);
	}

	void HidLeftWord()
	{
		m_leftWordParent.SetActive (false);
		m_btnSpeech.SetActive (true);
	}

	void HidRightWord()
	{
		m_rightWordParent.SetActive (false);
	}

	/// <summary>
	/// Swaps the speech button for the phrase menu and plays its fly-in clip, so m_speechParent
	/// must carry an Animation with a clip named "buttonFly".
	/// </summary>
	void OnMySpeechBtnClicked(GameObject go)
	{
		m_btnSpeech.SetActive (false);
		m_speechParent.SetActive (true);
        DoctorAudio.Play("sfx_ui_entermenu", false);

        Animation ani = m_speechParent.GetComponent<Animation>();
        ani.Play("buttonFly");
	}

	void OnCloseSpeechBtnClicked(GameObject go)
	{
		m_btnSpeech.SetActive (true);
		m_speechParent.SetActive (false);
	}

	/// <summary>
	/// Spawns each side's car only when its id is non-empty; otherwise that slot stays null and a
	/// debug line is logged.
	/// </summary>
	void InitCarModel()
	{
        string playerCarId = RRApplication.Instance.Game.LadderPlayerCarId;
        string enemyCarId = RRApplication.Instance.Game.LadderEnemyCarId;
        if (!string.IsNullOrEmpty(playerCarId))
        {
            m_playerCarGo = CreateCarModal(m_leftCarPos, playerCarId);
        }
        else
        {
            HDebug.Log("<color=#00ff00>playerCarId is null:" + playerCarId+"</color>");
        }

        if (!string.IsNullOrEmpty(enemyCarId))
        {
            m_enemyCarGo = CreateCarModal(m_rightCarPos, enemyCarId);
        }
        else
        {
            HDebug.Log("<color=#00ff00>enemyCarId is null:" + enemyCarId + "</color>");
        }
	}

    /// <summary>
    /// Returns null when no CarModel exists for the id. Otherwise it instantiates, parents, layers,
    /// applies effects, plays the selection clip and strips light children.
    /// </summary>
    GameObject CreateCarModal(Transform carPos, string carId)
    {
        CarModel carModel = GameItemContainer.Instance.GetGameItem<CarModel>(carId);
        GameObject go = null;
        if (carModel != null)
        {
            go = GameObject.Instantiate(carModel.ModelPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            Animation ani = go.GetComponent<Animation>();
            if (ani != null)
            {
                ani.enabled = false;
            }
            // Passing false keeps the local transform, so the car sits at the anchor's origin.
            go.transform.SetParent(carPos.transform, false);


            // Copies the anchor's layer onto the whole car so the matching car camera renders it.
            int layer = carPos.transform.gameObject.layer;
            CommonFunction.SetLayer(go.transform, layer);

            CarConfigManager.Instance.AddCarEffect(carId, go, m_car_size_rate);

            // The Animation disabled above, if the prefab has one, now plays the selection clip.
            if (ani != null)
            {
                ani.Play("select_car");
            }

            Transform lightRoot = go.transform.Find("root/sub_root");
            if (lightRoot != null)
            {
                // Every child of root/sub_root whose name contains "_lights" is gathered first and
                // destroyed in a second pass.
                List<GameObject> destoryList = new List<GameObject>();
                for (int i = 0; i < lightRoot.childCount; i++)
                {
                    GameObject childGo = lightRoot.GetChild(i).gameObject;
                    if (childGo.name.Contains("_lights"))
                    {
                        destoryList.Add(childGo);
                    }
                }

                for (int i = 0; i < destoryList.Count; i++)
                {
                    GameObject.Destroy(destoryList[i]);
                }
            }
        }

        return go;
    }

	/// <summary>
	/// Car cameras stay off while the share panel is open, and OnShareComplete turns them back on.
	/// </summary>
	void OnShareClicked(GameObject go)
	{
        DoctorAudio.Play("sfx_ui_entermenu", false);
        SetCarCameraActive(false);
        PlayerBaceInfo info = m_startInfo.info;
        ShareArenaGameView view = HUIManager.Instance.ShowPanel<ShareArenaGameView>("ShareArenaGamePanel", true);
        if (view != null) view.Init(m_last_userword,m_last_enemyword,info.nickname, info.avatar, OnShareComplete);
	}

    /// <summary>
    /// Turns both car cameras on or off together; every popup path here turns them off while it is
    /// open and back on when it closes.
    /// </summary>
    void SetCarCameraActive(bool isActive)
    {
        m_carCamera_left.enabled = isActive;
        m_carCamera_right.enabled = isActive;
    }

    void OnShareComplete()
    {
        SetCarCameraActive(true);
    }

    /// <summary>
    /// Linear move from startPos to endPos over time seconds. For 0 to -336 at 0.25 s, speedY is
    /// 1344 per second, so at 0.1 s y is -201.6; the bar then snaps exactly to endPos.
    /// </summary>
    IEnumerator BottomBarAnim(RectTransform p_transform, Vector2 startPos, Vector2 endPos, float time)
    {
        float moveTime = 0f;

        float speedX = ((endPos.x - startPos.x) / time);
        float speedY = ((endPos.y - startPos.y) / time);

        while (moveTime < time)
        {
            float deltaX = speedX * moveTime;
            float deltaY = speedY * moveTime;
            p_transform.anchoredPosition = new Vector2(startPos.x + deltaX, startPos.y + deltaY);
            moveTime += Time.deltaTime;
            yield return null;
        }

        p_transform.anchoredPosition = endPos;
        // After any package popup the task popup check runs. If it shows a panel, cameras stay off
        // until its callback; otherwise they come back at once. Both paths then call
        // CheckBuyTrialCar.
        ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.ArenaEnd, () =>
        {
            if (TaskManager.instance.CheckAndShowTaskPopPanel(() => {
                SetCarCameraActive(true);
                CheckBuyTrialCar();
            }))
            {
                SetCarCameraActive(false);
            }
            else
            {
                SetCarCameraActive(true);
                CheckBuyTrialCar();
            }
        }
        );

        // Keeps the cameras off while the package popup is still showing.
        if(ActivityManager.instance.PopupShowFlag)
        {
            SetCarCameraActive(false);
        }

        // After a loss, the trial-car step moves from NotTrigger to NeedTrail, and the god-car
        // offer is evaluated.
        if(!m_iWin)
        {
            if (ActivityManager.instance.TrialCar_step_arena == TrialCarStep.NotTrigger)
            {
                ActivityManager.instance.TrialCar_step_arena = TrialCarStep.NeedTrail;
            }
            SetNeedGodCarButton();
        }
    }

    /// <summary>
    /// Only acts in the NeedShowBuy step. It clears StaticData.IsTrialCar and moves the step to
    /// Over before opening the purchase view, so the offer is not shown twice.
    /// </summary>
    void CheckBuyTrialCar()
    {
        if (ActivityManager.instance.TrialCar_step_arena == TrialCarStep.NeedShowBuy)
        {
            StaticData.IsTrialCar = false;
            SetCarCameraActive(false);
            ActivityManager.instance.TrialCar_step_arena = TrialCarStep.Over;
            ActivityManager.instance.ShowBuyTrialCar(new System.Action(() =>
            {
                SetCarCameraActive(true);
            }));
        }
    }

	/// <summary>
	/// Consumes strength, plays the race sound and loads the game scene.
	/// </summary>
	void EnterGame()
	{
        CurrencyManager.Instance.ContuseStrength();
        RRAudio.PlayRaceOrTotalScoreSound();
        LoadingManager.LoadScene(EProjectScene.Game);
    }

	void OnBackClicked(GameObject go)
	{
        DoctorAudio.Play("sfx_ui_backmenu", false);
        LoadingManager.LoadScene(EProjectScene.Map);
	}

    /// <summary>
    /// In NotTrigger or NeedTrail, with a trial car for the arena, it first shows TrailCarView;
    /// that view's callback sets NeedShowBuy and then opens the match panel. Every other path opens
    /// the match panel directly.
    /// </summary>
    void CheckNeedTrailCar()
    {
        if (ActivityManager.instance.TrialCar_step_arena == TrialCarStep.NeedTrail || ActivityManager.instance.TrialCar_step_arena == TrialCarStep.NotTrigger)
        {
            int carId = ActivityManager.instance.GetTrialCar(TrialCarPlace.Arena);
            if(carId > 0)
            {
                var view = HUIManager.Instance.ShowPanel<TrailCarView>("UI_TrailCar");
                view.Inti(carId, () =>
                {
                    ActivityManager.instance.TrialCar_step_arena = TrialCarStep.NeedShowBuy;
                    DoGoMatchPanel();
                });
            }
            else
            {
                DoGoMatchPanel();
            }
        }
        else
        {
            DoGoMatchPanel();
        }
    }

	void OnChangeRoomClicked(GameObject go)
	{
        DoctorAudio.Play("sfx_ui_backmenu", false);
        // Returns to the map with ShowNextRace set and logs the button press.
        LoadingManager.LoadScene(EProjectScene.Map, ShowNextRace :true);
        HSDKManager.DlogCustomEventFlow("arena_change_room_btn", "", "", "");
	}

	void OnRematchClicked(GameObject go)
	{
        HSDKManager.DlogCustomEventFlow("ladder_rematch_btn", string.Empty, string.Empty, string.Empty);

        DoctorAudio.Play("sfx_ui_entermenu", false);
        GoMatchPanel();	
	}

    /// <summary>
    /// Opens the match panel, initialises it and plays its entry animation; the panel must carry a
    /// UIAnimationComponent.
    /// </summary>
    void DoGoMatchPanel()
    {
        LadderMatchView panel = HUIManager.Instance.ShowPanel<LadderMatchView>("LadderMatchPanel");
        panel.Init();
        UIAnimationComponent uiAni = panel.GetComponent<UIAnimationComponent>();
        uiAni.PlayForward1x("select_panel_in");
    }

    /// <summary>
    /// With less than 1 strength, shows the add-strength panel with cameras off and stays on this
    /// screen.
    /// </summary>
    void GoMatchPanel()
    {
        if (CurrencyManager.Instance.GetStrength().Strength < 1)
        {
            SetCarCameraActive(false);
            HUIManager.Instance.ShowAddStrengthPanel(null, false, new System.Action(()=> {
                SetCarCameraActive(true);
            }));
            return;
        }
        // Deactivating runs OnDisable, which restores fog and destroys both car models before the
        // next panel opens.
        gameObject.SetActive(false);
        if (!m_iWin)
        {
            CheckNeedTrailCar();
        }
        else
        {
            DoGoMatchPanel();
        }
    }

    /// <summary>
    /// Pairs with OnEnable. It restores the fog state and destroys the cars spawned by
    /// InitCarModel; Destroy on a null slot does nothing.
    /// </summary>
    void OnDisable()
    {
        RenderSettings.fog = m_fogFlag;
        Destroy(m_playerCarGo);
        Destroy(m_enemyCarGo);
    }
}
