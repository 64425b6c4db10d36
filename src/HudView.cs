/*
 * Drives the in-race heads-up display and its result screens, switching layout by
 * StaticData.RaceType and forwarding player input to a HudController. Awake builds the helpers and
 * picks which widgets show for endless or lap-based races. From then on a controller pushes values
 * through the Set* methods, which write formatted text, slider values, fill amounts and bar widths
 * into serialized UI references. Button handlers go the other way, passing presses, pause, resume,
 * retry and quit actions back to the controller or game singletons. InitFuelGauge must run after
 * Awake, because it sizes the fuel background from the width Awake records.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class HudView : BaseView{

	/// <summary>
	/// Number of steps in the rev counter image; REV_COUNTER_RATIO is the fill fraction of a single
	/// step, 1/17.
	/// </summary>
	public const int REV_COUNTER_NUMBER_OF_LEDS = 17;
	public const float REV_COUNTER_RATIO = 1 / 17f;

	/// <summary>
	/// Built in Awake on the parent GameObject; Call and SetLastLapTime pass named calls through
	/// it.
	/// </summary>
	protected CallManager m_callManager;
	/// <summary>
	/// Filled in Awake with every PositionSuffixView under the parent, inactive ones included, so
	/// UpdateSuffixList reaches all of them.
	/// </summary>
	private List<PositionSuffixView> m_positionSuffixList;
	
	[SerializeField]				private Animation					m_321Animation;
	[SerializeField] 				private float						m_lapInfoDuration = 2f;
	[SerializeField] 				private float						m_positionInfoDuration = 1f;
	[SerializeField]				private PositionFields				m_positionFields;
	[SerializeField]				private PositionFields				m_positionInfoFields;
	[SerializeField]				private Text						m_txtSpeed;
    [SerializeField]				private Text						m_txtSpeed_endless;
	[SerializeField]				private Text						m_txtLap;

	[SerializeField]				private Text						m_txtMeters;			
	[SerializeField]				private Text						m_txtScores;
    [SerializeField]				private GameObject					m_endlessDistance;
	[SerializeField]				private Text						m_txtBossCarDistance;
	[SerializeField]				private Slider						m_bossSlider;
	[SerializeField]				private Slider						m_playerSlider;
    [SerializeField]                private Text                       m_txtBoxNum;
	[SerializeField]				private GameObject					m_boxIconGo;
    [SerializeField]                private GameObject                  m_flyBoxIconGo;

    [SerializeField]                private GameObject                  m_boxParent;
    [SerializeField]                private GameObject                  m_coinParent;
    [SerializeField]                private Text                        m_txtRaceCoinNum;

	[SerializeField]				private Text						m_txtLapInfoCount;
	[SerializeField]				private Text						m_txtLapInfoMessage;
	[SerializeField]				private TimeFields					m_totalTimeFields;
	[SerializeField]				private TimeFields					m_bestLapTimeFields;
	[SerializeField]				private TimeFields					m_lastLapTimeFields;
	[SerializeField]				private TimeFields					m_podiumTimeFields;
	[SerializeField]				private TimeFields					m_podiumAnyTimeFields;
	[SerializeField]				private PositionFields				m_podiumAnyPositionFields;
	[SerializeField]				private TimeFields					m_result1stTimeFields;
	[SerializeField]				private TimeFields					m_result2ndTimeFields;
	[SerializeField]				private TimeFields					m_result3rdTimeFields;
	[SerializeField]				private TimeFields					m_resultAnyTimeFields;
	[SerializeField]				private PositionFields				m_resultPositionFields;
	[SerializeField]				private Image						m_revCounter;
    [SerializeField]                private Image                       m_revCounter_endless;
	[SerializeField]				private Image						m_fuelGauge;
    [SerializeField]                private Image                       m_extra_fuelGauge;
    [SerializeField]                private RectTransform               m_fuel_traces;
    [SerializeField]                private RectTransform               m_fuel_bg;

    [SerializeField]                private float                       m_fuel_Unit_Size_Extra = 18f;
    [SerializeField]                private float                       m_fuel_Unit_Size_Normal = 16f;
    /// <summary>
    /// Width of the fuel background at Awake; InitFuelGauge adds the fuel widths to this base, so
    /// repeated calls do not keep growing it.
    /// </summary>
    float m_fuel_bg_intSize;
    [SerializeField]                private UIGradient                  m_gradient;
    /// <summary>
    /// Wraps m_gradient; SetFuelGauge feeds it the fuel fraction so the bar colour follows the fill
    /// level.
    /// </summary>
    UIGradient_Percent              m_gradient_percent = null;

    /// <summary>
    /// Effect instance created by InitFuelGauge under the fuel background and kept hidden until
    /// ShowAddFuelEffect restarts it.
    /// </summary>
    GameObject                      m_fuelAddEffect;
    FuelFxAutoFitComponent          m_fuelFxAutoFit;

    [SerializeField]				private List<Text>					m_nitroCountList;
	[SerializeField]				private List<Animator>				m_nitroAnimatorList;
	[SerializeField]				private Text						m_txtUnitySpeed;
	[SerializeField]				private Text						m_txtUnitySpeed_endless;

    [SerializeField]                private GameObject                  m_pauseBtn;
    [SerializeField]                private Image                       m_nitro_button;
    [SerializeField]                private GameObject                  m_nitro_button_glow;
    [SerializeField]                private GameObject                  m_voice_shine;
    [SerializeField]                private Animator                    m_voice_animator;


    [SerializeField]                private GameObject                  m_arenaQuitBtn;


    [SerializeField]                private GameObject                  m_rallyQuitBtn;

	[SerializeField]				private GameObject					m_tutorialSkipBtn;

    /// <summary>
    /// Cooldown component created from a resource prefab in Awake; it is null until Awake has run.
    /// </summary>
    public RaceMagicPropCDComponent raceMagicPropCD {
        get { return _raceMagicPropCD; }
    }
	[SerializeField]				private GameObject[]				m_pauseObjects;

	[SerializeField]				private Text						_txtRaceName;
	[SerializeField]				private GameObject					m_raceOver_flag;		// 比赛有结果了
	[SerializeField] private GameObject m_raceFinish;		// 真正比赛结束了

    [SerializeField]              private GameObject                   m_raceFinish_AnySpace;        // 比赛结算
    [SerializeField]                private GameObject                  m_reliveFullFuelAlert;

	[SerializeField]				private Text						m_taskInfoText;

    // 里程碑奖励usercar礼包信息
	[SerializeField]				private Text						m_text_bonus_car;
    [SerializeField]                private RawImage                    m_raw_image_car;
    [SerializeField]                private Text                        m_text_bonus_car_2;
    [SerializeField]                private RawImage                    m_raw_image_car_2;
    [SerializeField]                private GameObject                  m_inGameCommodityItem;
    [SerializeField]                private GameObject                  m_speedFile;
    [SerializeField]                private GameObject                  m_speedFile_endless;
    [SerializeField]                private RectTransform               m_fuelParent;
    [SerializeField]                private GameObject                  m_timeFiled;
    private RaceMagicPropCDComponent _raceMagicPropCD;

    /// <summary>
    /// Casts the base view's controller with "as", so it is null if the controller is not a
    /// HudController.
    /// </summary>
    protected HudController m_controller {
		get{ return base.m_controller as HudController;}
	}
    /// <summary>
    /// Animator parameter hashes, computed once and shared by all instances, used by the nitro
    /// animation methods instead of string lookups.
    /// </summary>
    private static int s_disabledHash = Animator.StringToHash("Disabled");
    private static int s_tutorialHash = Animator.StringToHash("Tutorial");
    private static int s_nitroOnHash = Animator.StringToHash("Nitro On");
    private static int s_pickupHash = Animator.StringToHash("Pick Up");
    private static int s_pressedHash = Animator.StringToHash("Pressed");

    public float LapInfoDuration {
		get { return m_lapInfoDuration; }
	}

	public float PositionInfoDuration {
		get { return m_positionInfoDuration; }
	}
    /// <summary>
    /// Sets up helpers and the race-type layout; the order matters because the suffix views must
    /// find their text before UpdateSuffixList writes to them, and the fuel background width must
    /// be read before InitFuelGauge resizes it.
    /// </summary>
    void Awake()
    {
		m_gradient_percent = new UIGradient_Percent();
		m_gradient_percent.Init( m_gradient );

        m_callManager = new CallManager( this.transform.parent.gameObject );
        
		m_positionSuffixList = new List<PositionSuffixView>();
		this.transform.parent.gameObject.GetComponentsInChildren<PositionSuffixView>(true, m_positionSuffixList);

        var go = Resourcer.LoadGameObject("UI/UI_RaceMagicPropCD", transform);
        _raceMagicPropCD = go.GetComponent<RaceMagicPropCDComponent>();

		for (int i = 0; i < m_positionSuffixList.Count; i++) {
			m_positionSuffixList[i].FindTextReference();
		}

        // Baseline width read before any resize; InitFuelGauge builds on it.
        m_fuel_bg_intSize = m_fuel_bg.sizeDelta.x;

		_InitRaceName();

		// && binds tighter than ||, so this reads as (Normal race and Is_Tutorial_Cap not set) or
		// (Endless race and the Endless_PropCar_Coin tutorial passed); only then are the pause
		// objects shown.
		bool isNeedGuide = StaticData.RaceType == RaceType.Normal && !TutorialManager.Instance.Is_Tutorial_Cap
			|| StaticData.RaceType == RaceType.Endless && TutorialManager.Instance.IsTutorialPassed(HTutorialType.Endless_PropCar_Coin);
		if (isNeedGuide) 
		{
			for( int i=0; i<m_pauseObjects.Length; i++ )
			{
				m_pauseObjects[i].SetActive( true );
			}
		} 
		else 
		{
			for( int i=0; i<m_pauseObjects.Length; i++  )
			{
				m_pauseObjects[i].SetActive( false );
			}
		}

		// The rally quit button is optional in the layout, so both branches check it for null
		// before use.
		if (StaticData.RaceType == RaceType.Rally) {
			if(m_rallyQuitBtn!=null){
				m_rallyQuitBtn.SetActive(true);
				UIEventListener.Get(m_rallyQuitBtn).onClick = OnRallyQuitGameClicked;
			}

		}else if (m_rallyQuitBtn != null) {
			m_rallyQuitBtn.SetActive(false);
		}

        // Arena and Ladder races share one quit button and one handler; it is assumed to be
        // assigned, since there is no null check.
        if (StaticData.RaceType == RaceType.Arena || StaticData.RaceType == RaceType.Ladder)
        {
            m_arenaQuitBtn.SetActive(true);
            UIEventListener.Get(m_arenaQuitBtn).onClick = OnArenaQuitGameClicked;
        }else
        {
            m_arenaQuitBtn.SetActive(false);
        }

        // Endless races show meters, score, box and coin counters and the endless speed field, and
        // hide position, lap and time; other races do the reverse. The fuel block is moved and
        // scaled differently for each layout.
        if(StaticData.RaceType == RaceType.Endless)
        {
			SetMeters(0);
            m_positionFields.txtPosition.gameObject.SetActive(false);
            m_txtLap.transform.parent.gameObject.SetActive(false);
            m_txtMeters.transform.parent.gameObject.SetActive(true);
            m_txtScores.transform.parent.gameObject.SetActive(true);
			if (m_boxParent != null) 
			{
                m_boxParent.SetActive(true);
                m_flyBoxIconGo.SetActive(false);
            }
            if (m_coinParent != null)
            {
                m_coinParent.SetActive(true);
            }

            if (m_speedFile != null)
            {
                m_speedFile.SetActive(false);
            }
            if (m_speedFile_endless != null)
            {
                m_speedFile_endless.SetActive(true);
            }
            if (m_timeFiled != null)
            {
                m_timeFiled.SetActive(false);
            }
            if (m_fuelParent != null)
            {
                m_fuelParent.anchoredPosition = new Vector2(-48.9f, -73.44f);
                m_fuelParent.localScale = new Vector3(1.2f , 1.2f, 1.2f);
            }

            // Sets the box counter at once, so it shows the current count or "0" before any box is
            // collected.
            RefreshDropBoxNum();
        }
        else
        {
            m_positionFields.txtPosition.gameObject.SetActive(true);
            m_txtLap.transform.parent.gameObject.SetActive(true);
            m_txtMeters.transform.parent.gameObject.SetActive(false);
			m_txtScores.transform.parent.gameObject.SetActive(false);
            if (m_boxParent != null)
            {
                m_boxParent.SetActive(false);
            }
            if (m_coinParent != null)
            {
                m_coinParent.SetActive(false);
            }

            if (m_speedFile != null)
            {
                m_speedFile.SetActive(true);
            }
            if (m_speedFile_endless != null)
            {
                m_speedFile_endless.SetActive(false);
            }
            if (m_timeFiled != null)
            {
                m_timeFiled.SetActive(true);
            }
            if (m_fuelParent != null)
            {
                m_fuelParent.anchoredPosition = new Vector2(-34f, -286.9f);
                m_fuelParent.localScale = Vector3.one;
            }
        }

		// The boss distance panel always starts hidden; SetBossCarDistance shows it when asked.
		if (m_endlessDistance != null) 
		{
            m_endlessDistance.gameObject.SetActive(false);
		}
			
		// The skip button is off by default and is only shown when the race item id contains
		// "tutorial" and Is_Tutorial_Cap is false. The click handler is attached either way.
		m_tutorialSkipBtn.SetActive(false);
		if(StaticData.Race!=null){
			m_tutorialSkipBtn.SetActive(StaticData.Race.ItemId.Contains("tutorial")&&!TutorialManager.Instance.Is_Tutorial_Cap);
		}
		UIEventListener.Get(m_tutorialSkipBtn).onClick = OnTutorialSkipClick;
    }

	public void ShowPauseBtn()
	{
        for (int i = 0; i < m_pauseObjects.Length; i++)
        {
            m_pauseObjects[i].SetActive(true);
        }
	}

    public void SetRaceFinishObjectActive( bool isActive )
    {
        if (m_raceFinish != null)
        {
            m_raceFinish.SetActive(isActive);
        }
        if (m_raceFinish_AnySpace != null)
        {
            m_raceFinish_AnySpace.SetActive(isActive);
        }
    }

    /// <summary>
    /// Picks the title source by race type: Normal localizes the race item name, while Rally and
    /// Arena both look up StaticData.RallyId in their own manager's config. Any other type hides
    /// the title.
    /// </summary>
    void _InitRaceName()
    {
        switch (StaticData.RaceType)
        {
            case RaceType.Normal:
                _txtRaceName.text = TextLocalization.Localize(StaticData.Race.ItemName);
                if (!_txtRaceName.gameObject.activeSelf)
                {
                    _txtRaceName.gameObject.SetActive(true);       
                }
                break;
            case RaceType.Rally:
                _txtRaceName.text = RallyManager.Instance.GetConfig(StaticData.RallyId).RallyName;
                if (!_txtRaceName.gameObject.activeSelf)
                {
                    _txtRaceName.gameObject.SetActive(true);
                }
                break;
            case RaceType.Arena:
                _txtRaceName.text = ArenaManager.Instance.GetConfig(StaticData.RallyId).RallyName;
                if (!_txtRaceName.gameObject.activeSelf)
                {
                    _txtRaceName.gameObject.SetActive(true);
                }
                break;
            default:
                HideRaceName();
                break;
        }
    }

    // 里程碑
    public void SetBonusCarTipsAcitve( bool isActive )
    {
        if (m_text_bonus_car != null)
        {
            m_text_bonus_car.transform.parent.gameObject.SetActive(isActive);
        }
    }
    public void SetBonusCarTipsAcitve2(bool isActive)
    {
        m_text_bonus_car_2.transform.parent.gameObject.SetActive(isActive);
    }
    /// <summary>
    /// A negative leftNumber hides the tip. Zero uses the "bonus_car_left_next" text with only the
    /// car name, and a positive count uses "bonus_car_left" with count then name. The car's display
    /// name comes from the key "&lt;carId&gt;_name", and its preview texture from
    /// "car_previews/&lt;carId&gt;".
    /// </summary>
    public void SetBonusCarTips(int leftNumber, string carId)
    {
        if (leftNumber < 0)
        {
            SetBonusCarTipsAcitve( false );
        }
        else
        {
            SetBonusCarTipsAcitve(true);
            string name = TextLocalization.Localize(string.Format("{0}_name", carId));
            if (leftNumber == 0)
            {
				m_text_bonus_car.text = string.Format(TextLocalization.Localize("bonus_car_left_next"), name);
            }else
			{
				m_text_bonus_car.text = string.Format(TextLocalization.Localize("bonus_car_left"), leftNumber, name);
            }
			m_raw_image_car.texture = Resourcer.LoadTexture("car_previews/"+carId);
        }
    }
    /// <summary>
    /// Same rules as SetBonusCarTips, applied to the second tip's text and image; unlike the first,
    /// the toggle does no null check.
    /// </summary>
    public void SetBonusCarTips2(int leftNumber, string carId)
    {
        if (leftNumber < 0)
        {
            SetBonusCarTipsAcitve2(false);
        }
        else
        {
            SetBonusCarTipsAcitve2(true);
            string name = TextLocalization.Localize(string.Format("{0}_name", carId));
            if (leftNumber == 0)
            {
                m_text_bonus_car_2.text = string.Format(TextLocalization.Localize("bonus_car_left_next"), name);
            }
            else
            {
                m_text_bonus_car_2.text = string.Format(TextLocalization.Localize("bonus_car_left"), leftNumber, name);
            }
            m_raw_image_car_2.texture = Resourcer.LoadTexture("car_previews/" + carId);
        }
    }

    public void SetRaceOverFlagActive( bool isActive )
    {
        if (m_raceOver_flag != null)
        {
            m_raceOver_flag.SetActive(isActive);
        }
    }

	public void HideRaceName()
	{
		if (_txtRaceName.gameObject.activeSelf) {
			_txtRaceName.gameObject.SetActive (false);
		}
	}

    public void OnGameEnd()
    {
        for (int i = 0; i < m_pauseObjects.Length; i++)
        {
            m_pauseObjects[i].SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing once the game has finished. Otherwise it logs a concede event for Arena or
    /// Ladder and raises IsQuiting while the confirm panel is open. Both panel callbacks clear the
    /// flag, and only confirming calls ArenaQuitGame.
    /// </summary>
    void OnArenaQuitGameClicked( GameObject go )
    {
        if (RRApplication.Instance.Game.HasGameFinished)
            return;



		if (StaticData.RaceType == RaceType.Arena) {
			HSDKManager.DlogCustomEventFlow ("arena_admit_lose_btn", string.Empty, string.Empty, string.Empty);
		} else if (StaticData.RaceType == RaceType.Ladder) {
			HSDKManager.DlogCustomEventFlow ("ladder_admit_lose_btn", string.Empty, string.Empty, string.Empty);
		}



        RRApplication.Instance.Game.IsQuiting = true;
        HUIManager.Instance.ShowQuitGamePanel(TextLocalization.Localize("confirm_title"), TextLocalization.Localize("arena_quit_game_content"), 
            ()=>{
                RRApplication.Instance.Game.IsQuiting = false;
                RRApplication.Instance.Game.ArenaQuitGame();
            },
            ()=>{
                RRApplication.Instance.Game.IsQuiting = false;
            });
    }

	/// <summary>
	/// Same pattern as the arena quit, limited to Rally races and ending in RallyQuitGame on
	/// confirm.
	/// </summary>
	void OnRallyQuitGameClicked( GameObject go )
	{
		if (!RRApplication.Instance.Game.HasGameFinished) {
			if (StaticData.RaceType == RaceType.Rally) {
				RRApplication.Instance.Game.IsQuiting = true;
				HUIManager.Instance.ShowQuitGamePanel (TextLocalization.Localize ("confirm_title"), TextLocalization.Localize ("rally_quit_game_content"), () => {
					RRApplication.Instance.Game.IsQuiting = false;
					RRApplication.Instance.Game.RallyQuitGame();
				}, () => {
					RRApplication.Instance.Game.IsQuiting = false;
				});
			}
		}
	}

	/// <summary>
	/// Leaves the race for the map scene and sets Time.timeScale back to 1, so the next scene runs
	/// at normal speed even if the race was paused.
	/// </summary>
	void OnTutorialSkipClick( GameObject go )
	{
		LoadingManager.LoadScene(EProjectScene.Map);
        Time.timeScale = 1;
	}

	public void Call( string p_callName )
	{
		m_callManager.Call(p_callName);
	}

	/// <summary>
	/// Converts the position to an ordinal once through HudController.GetOrdinal, then pushes the
	/// same text to every suffix view collected in Awake.
	/// </summary>
	public void UpdateSuffixList( int p_position )
	{	
		var ordinal = HudController.GetOrdinal(p_position);
		for (int i = 0; i < m_positionSuffixList.Count; i++) {
			m_positionSuffixList[i].UpdateText(ordinal);
		}
	}

    public override void Show()
    {
        base.Show();
        this.gameObject.SetActive(true);
    }

	public override void Hide() 
	{
        base.Hide();
		this.gameObject.SetActive(false);
	}

	public void SetResultsPosition( int p_position, string p_ordinal )
	{
		SetPosition(m_resultPositionFields, p_position, p_ordinal);
	}

	/// <summary>
	/// Always updates the main position fields; with p_showInfoText it also copies the same values
	/// into the info banner fields.
	/// </summary>
	public void SetHUDPosition( int p_position, string p_ordinal, bool p_showInfoText = false )
	{
		SetPosition(m_positionFields, p_position, p_ordinal);
		if( p_showInfoText )
			SetPosition(m_positionInfoFields, p_position, p_ordinal);
	}

	/// <summary>
	/// Position shows as plain digits and the suffix in upper case.
	/// </summary>
	public void SetPosition( PositionFields m_fields, int p_position, string p_ordinal )
	{
		m_fields.txtPosition.text = p_position.ToString();
		m_fields.txtSuffix.text = p_ordinal.ToUpper();
	}

	public void SetLapInfoCount( string p_count )
	{
		m_txtLapInfoCount.text = p_count;
	}

	public void SetLapInfoMessage( string p_message )
	{
		m_txtLapInfoMessage.text = p_message;	
	}

	/// <summary>
	/// Endless races write to the endless speed fields, which may be absent, so each is
	/// null-checked. Other races write to the standard fields without checks. The unit label is the
	/// localized text of the key "&lt;p_unity&gt;_abbreviation".
	/// </summary>
	public void SetSpeed( string p_speed, string p_unity )
    {
        if(StaticData.RaceType == RaceType.Endless)
        {
            if(m_txtSpeed_endless != null)
			    m_txtSpeed_endless.text = p_speed.ToString();
            if(m_txtUnitySpeed_endless != null)
			    m_txtUnitySpeed_endless.text = TextLocalization.Localize( string.Format("{0}_abbreviation", p_unity) );
        }
		else
        {
            m_txtSpeed.text = p_speed.ToString();
            m_txtUnitySpeed.text = TextLocalization.Localize(string.Format("{0}_abbreviation", p_unity));
        }
	}

    /// <summary>
    /// A task counts as done once CurValue reaches cfg.Value, and then shows the finished text.
    /// Otherwise it shows progress, for example "Name:3/10".
    /// </summary>
    public void SetTaskProgress(TaskInfo p_task)
    {
        TaskConfig cfg = TaskManager.instance.GetConfig(p_task.Id);
        if(p_task.CurValue >= cfg.Value)
        {
            m_taskInfoText.text = cfg.Name + ":" + TextLocalization.Localize("day_task_button_finished");//任务完成
        }
        else
        {
            m_taskInfoText.text = cfg.Name + ":" + p_task.CurValue + "/" + cfg.Value;
        }
    }

	public void SetMeters( int value )
	{
		m_txtMeters.text = string.Format(TextLocalization.Localize("endless_meters"), value);
    }

	public void SetScores( int value )
	{
		m_txtScores.text = value.ToString();
    }

    /// <summary>
    /// Slider values are fractions of lapLen. Example: lapLen 100, bossDistance 60, distance 20
    /// gives boss 0.6 and player 0.4. The label shows ceil(distance / 0.1), so a distance of 2.34
    /// displays as 24.
    /// </summary>
    public void SetBossCarDistance( bool isShow, float lapLen, float bossDistance, float distance )
    {
		if (isShow) 
		{
            m_endlessDistance.SetActive(true);

			float bossProgress = bossDistance / lapLen;
			float curProgress = (bossDistance - distance) / lapLen;

            m_bossSlider.value = bossProgress;
            m_playerSlider.value = curProgress;

			int dis = Mathf.CeilToInt( distance / 0.1f );
			m_txtBossCarDistance.text = string.Format(TextLocalization.Localize("endless_meters"), dis);
        }
        else
        {
            m_endlessDistance.SetActive( false );
        }
    }

	/// <summary>
	/// The start position is converted to Vector2, dropping z, before the flying icon is placed
	/// there. The target is the box icon's current position, taken once at the start.
	/// </summary>
	public void FlyBox(Vector3 startWorldPos, List<int> awardIds)
	{
        Vector2 startPos = startWorldPos;

        Vector3 targetScreenPos = m_boxIconGo.transform.position;

        m_flyBoxIconGo.transform.position = startPos;

        StartCoroutine(StartMove(m_flyBoxIconGo, targetScreenPos, awardIds));
	}

	/// <summary>
	/// Moves the box in a straight line at constant speed over 0.5 seconds. The last frame can
	/// overshoot, so the position is snapped to the target. After one more frame the icon is
	/// hidden, and only then are the awards added to EndlessProcess.
	/// </summary>
	IEnumerator StartMove(GameObject boxGo, Vector3 targetPos, List<int> awardIds)
	{
		Transform tfBox = boxGo.transform;
		float totalTime = 0.5f;
		float animTime = 0f;
		Vector3 orgPos = tfBox.position;
		Vector3 speed = (targetPos - orgPos) / totalTime;

        boxGo.SetActive(true);
        while (animTime < totalTime)
		{
			animTime += Time.deltaTime;
			tfBox.position = orgPos + speed * animTime;
			yield return null;
		}
		tfBox.position = targetPos;
        yield return null;

        boxGo.SetActive(false);

        EndlessProcess.instance.AddDropedBox(awardIds);
	}

    /// <summary>
    /// Shows the number of dropped box awards, or "0" when no EndlessProcess instance exists.
    /// </summary>
    public void RefreshDropBoxNum()
    {
        if (EndlessProcess.instance != null)
        {
            m_txtBoxNum.text = EndlessProcess.instance.DropedBoxAwards.Count.ToString();
        }
        else
        {
            m_txtBoxNum.text = 0.ToString();
        }
    }

    public void RefreshCoinNum()
    {
        if (m_txtRaceCoinNum != null)
        {
            m_txtRaceCoinNum.text = RRApplication.Instance.Game.NumberOfCoinsCollected.ToString();
        }
    }

	public void SetLaps( int p_current, int p_total )
	{
		m_txtLap.text = string.Format("{0}/{1}", p_current, p_total);
	}

	public void SetCurrentTime( int p_minutes, int p_seconds, int p_millis )
	{
		SetTime(m_totalTimeFields, p_minutes, p_seconds, p_millis);	
	}

	public void SetBestLapTime( int p_minutes, int p_seconds, int p_millis )
	{
		SetTime(m_bestLapTimeFields, p_minutes, p_seconds, p_millis);
	}

	public void SetPodiumTime( int p_minutes, int p_seconds, int p_millis )
	{
		//The podium time is used for all the three places at the same time
		SetTime(m_podiumTimeFields, p_minutes, p_seconds, p_millis);
		SetTime(m_podiumAnyTimeFields, p_minutes, p_seconds, p_millis);
	}
	
	public void SetPodiumPosition( int p_position, string p_ordinal )
	{
		//Used for the other positions but 1st/2nd/3rd
		SetPosition(m_podiumAnyPositionFields, p_position, p_ordinal);
	}

	/// <summary>
	/// p_position is zero-based: 0, 1 and 2 fill the 1st, 2nd and 3rd place fields, and anything
	/// else uses the generic field.
	/// </summary>
	public void SetResultsTime( int p_minutes, int p_seconds, int p_millis, int p_position )
	{
		//this is so silly but the UI requires 4 different fields,
		//depending on what is the final position!
		switch(p_position) {
		case 0:
			SetTime(m_result1stTimeFields, p_minutes, p_seconds, p_millis);
			break;
		case 1:
			SetTime(m_result2ndTimeFields, p_minutes, p_seconds, p_millis);
			break;
		case 2:
			SetTime(m_result3rdTimeFields, p_minutes, p_seconds, p_millis);
			break;
		default:
			SetTime(m_resultAnyTimeFields, p_minutes, p_seconds, p_millis);
			break;
		}
	}

	/// <summary>
	/// Fills the last-lap time, then triggers the positive call for a best lap and the neutral one
	/// otherwise.
	/// </summary>
	public void SetLastLapTime( int p_minutes, int p_seconds, int p_millis, bool p_isBest )
	{
		SetTime(m_lastLapTimeFields, p_minutes, p_seconds, p_millis);
		string anim = p_isBest ? "_call_lastlap_positive" : "_call_lastlap_neutral";
		Call(anim);	
	}

	/// <summary>
	/// Minutes and seconds are padded to two digits with ' and '' marks. Millis are divided by 10
	/// to give hundredths. Example: 3, 7, 457 shows 03' 07'' 45.
	/// </summary>
	public void SetTime( TimeFields p_fields, int p_minutes, int p_seconds, int p_millis )
	{
		p_fields.txtMinutes.text = string.Format("{0:00}'", p_minutes);
		p_fields.txtSeconds.text = string.Format("{0:00}''", p_seconds);
		p_fields.txtMillis.text = string.Format("{0:00}", (p_millis / 10));
	}

	public void OnAcceleratorDown()
	{
		m_controller.OnAcceleratorPress(true);
	}

	public void OnAcceleratorUp()
	{
		m_controller.OnAcceleratorPress(false);
	}

	public void OnLeftDown()
	{
		m_controller.OnLeftPress(true);
	}
	
	public void OnLeftUp()
	{
		m_controller.OnLeftPress(false);
	}
	
	public void OnRightDown()
	{
		m_controller.OnRightPress(true);
	}

	public void OnRightUp()
	{
		m_controller.OnRightPress(false);
	}

	public void OnNitroDown()
	{
		m_controller.OnNitroPress(true);
	}

	public void OnNitroUp()
	{
		m_controller.OnNitroPress(false);
	}

	/// <summary>
	/// Stops the fast countdown if the race has already started, so it cannot run while paused,
	/// then hands pause to the controller.
	/// </summary>
	public void OnPauseClick()
	{
		if (RRApplication.Instance.Game.HasGameStarted) {
			m_321Animation.Stop("3-2-1_fast");
		}
		m_controller.OnPauseClick();
	}

	/// <summary>
	/// Only a started race plays the fast 3-2-1 and passes the wait time on; before the start,
	/// resume is forwarded with a wait of 0.
	/// </summary>
	public void OnResumeClick( float p_waitTime = 0f )
	{
		if(RRApplication.Instance.Game.HasGameStarted) {
			m_321Animation.Play("3-2-1_fast");
			m_controller.OnResumeClick(p_waitTime);
		} else {
			m_controller.OnResumeClick(0f);
		}
	}

	[System.Serializable]
	public struct PositionFields
	{
		public Text txtPosition;
		public Text txtSuffix;
	}
	
	[System.Serializable]
	public struct TimeFields
	{
		public Text txtMinutes;
		public Text txtSeconds;
		public Text txtMillis;
	}


    /// <summary>
    /// Maps p_value to whole 1/17 steps. Example: 0.5 → 8.5 → 8 → 8/17 ≈ 0.47, and 1 → 17/17 = 1.
    /// Because of the % 18, a value of 18/17 or more wraps back to 0. The endless image is optional
    /// and null-checked; the standard one is not.
    /// </summary>
    internal void SetRevCounter(float p_value)
    {
        if (StaticData.RaceType == RaceType.Endless)
        {
            if (m_revCounter_endless != null)
                m_revCounter_endless.fillAmount = ((int)(p_value * 17) % 18) / 17f;
        }
        else
            m_revCounter.fillAmount = (int)(p_value * 17) % 18 / 17f;
	}

	/// <summary>
	/// Widths are in units: normal fuel × m_fuel_Unit_Size_Normal plus extra count ×
	/// m_fuel_Unit_Size_Extra. With defaults, 5 fuel and 2 extras give 80 + 36 = 116 for the
	/// traces, and the background becomes the Awake width plus 116. The add-fuel effect is then
	/// loaded, fitted to (int)p_value + p_extra_number units and left hidden.
	/// </summary>
	internal void InitFuelGauge(float p_value, int p_extra_number)
	{
		float fuel = p_value * m_fuel_Unit_Size_Normal;
		float fuel_extra = p_extra_number * m_fuel_Unit_Size_Extra;

		m_fuel_traces.sizeDelta = new Vector2( fuel + fuel_extra, m_fuel_traces.sizeDelta.y);
		m_fuel_bg.sizeDelta = new Vector2(m_fuel_bg_intSize + fuel + fuel_extra, m_fuel_bg.sizeDelta.y);

		SetFuelGauge(p_value, p_extra_number);

        m_fuelAddEffect = HUIManager.Instance.LoadEffect("fuel_EF", m_fuel_bg.transform);
        if (m_fuelAddEffect != null)
        {
            m_fuelFxAutoFit = m_fuelAddEffect.GetComponent<FuelFxAutoFitComponent>();
            m_fuelFxAutoFit.UpdateContent((int)p_value + p_extra_number);
            m_fuelAddEffect.SetActive(false);
        }
	}

	/// <summary>
	/// Sets both bar widths; the normal bar also takes its height from the extra bar. The gradient
	/// colour uses normal fuel width divided by the "max_fuel" switch (default 140). With the
	/// default unit size 16, 5 fuel gives 80/140 ≈ 0.57.
	/// </summary>
	internal void SetFuelGauge( float p_value, int p_extra_number )
	{
		float fuel = p_value * m_fuel_Unit_Size_Normal;

		m_fuelGauge.rectTransform.sizeDelta = new Vector2( fuel, m_extra_fuelGauge.rectTransform.sizeDelta.y);
		m_extra_fuelGauge.rectTransform.sizeDelta = new Vector2( p_extra_number * m_fuel_Unit_Size_Extra, m_extra_fuelGauge.rectTransform.sizeDelta.y);
		
        m_gradient_percent.SetPercentColor(fuel / HSwitchManager.GetOrDefault("max_fuel", 140));
	}

    /// <summary>
    /// Turning the effect off and then on makes it re-enable even if it is already active; nothing
    /// happens before InitFuelGauge has loaded it.
    /// </summary>
    public void ShowAddFuelEffect()
    {
        if (m_fuelAddEffect != null)
        {
            m_fuelAddEffect.SetActive(false);
            m_fuelAddEffect.SetActive(true);
        }
    }

	/// <summary>
	/// Writes the same count to every nitro label, skipping unassigned entries.
	/// </summary>
	internal void SetNitroCount( int p_count )
	{
		for (int i = 0; i < m_nitroCountList.Count; i++) {
            if (m_nitroCountList[i] != null)
            {
                m_nitroCountList[i].text = p_count.ToString();
            }
		}
	}

	public void OnNextResultsClick()
	{
		m_controller.OnNextResultsClick();
        // 上报
		HSDKManager.DlogCustomEventFlow ("normal_next_race_btn", string.Empty, string.Empty, string.Empty);
	}

	public void OnMapResultsClick()
	{
		m_controller.OnMapResultsClick();
		HSDKManager.DlogCustomEventFlow ("normal_map_btn", string.Empty, string.Empty, string.Empty);
	}

	public void OnRetryClick()
	{
		m_controller.OnRetryClick();
		HSDKManager.DlogCustomEventFlow ("normal_retry_btn", string.Empty, string.Empty, string.Empty);
	}

    public void OnRetryClick_OutOfFuel()
    {
        m_controller.OnRetryClick_OutOfFuel();
    }

    public void OnRetryClick_Rewards()
    {
        m_controller.OnRetryClick_Rewards();
    }

    /// <summary>
    /// Sets the upgrade flag first, so the flow started by OnNextResultsClick can read it.
    /// </summary>
    public void OnUpgradeCarClick()
    {
        ActivityManager.instance.NeedUpgradeCar = true;
        m_controller.OnNextResultsClick();
    }

    /// <summary>
    /// Stops the voice highlight animation and glow before swapping the button sprite to the on or
    /// off image.
    /// </summary>
    public void SetVoiceSwitch(bool isOn)
    {
        m_voice_animator.enabled = false;
        m_nitro_button_glow.SetActive(false);
        m_voice_shine.SetActive(false);
        if (isOn)
        {
            m_nitro_button.sprite = SpriteHelper.LoadSprite("common", "BT_VOICE_ON");
        }else
        {
            m_nitro_button.sprite = SpriteHelper.LoadSprite("common", "BT_VOICE_OFF");
        }
    }

    public void OnVoiceClick()
    {
        m_controller.OnVoiceClick();
    }

    public void OnVoiceOn()
    {
        m_nitro_button_glow.SetActive(true);
        m_voice_shine.SetActive(true);
        m_voice_animator.enabled = true;
    }

    public void OnVoiceOff()
    {
        m_voice_animator.enabled = false;
        m_nitro_button_glow.SetActive(false);
        m_voice_shine.SetActive(false);
    }

	/// <summary>
	/// Registers a pause-tracking key for Normal or Arena races. OnDisable deletes the same key, so
	/// the two stay paired across enable cycles.
	/// </summary>
	private void OnEnable()
	{
		if (StaticData.RaceType == RaceType.Normal) {
			DlogPauseCollectionHelper.Register("game_pause");
		} else if (StaticData.RaceType == RaceType.Arena) {
			DlogPauseCollectionHelper.Register("arena_game_pause");
		}
	}

	private void OnDisable()
	{
		if (StaticData.RaceType == RaceType.Normal) {
			DlogPauseCollectionHelper.Delete("game_pause");
		} else if (StaticData.RaceType == RaceType.Arena) {
			DlogPauseCollectionHelper.Delete("arena_game_pause");
		}
	}

	/// <summary>
	/// Only active animators are touched. Starting sets "Nitro On" and fires "Pressed". Stopping
	/// clears "Nitro On" and fires "Disabled" only when no nitros are left.
	/// </summary>
	public void PlayNitroAnimation( bool p_starting, bool p_hasNitros )
	{
		for (int i = 0; i < m_nitroAnimatorList.Count; i++) {
            if (m_nitroAnimatorList[i].isActiveAndEnabled)
            {
                m_nitroAnimatorList[i].SetBool(s_nitroOnHash, p_starting);
                if (p_starting)
                {
                    m_nitroAnimatorList[i].SetTrigger(s_pressedHash);
                }
                else if (!p_hasNitros)
                {
                    m_nitroAnimatorList[i].SetTrigger(s_disabledHash);
                }
            }
		}
	}

	public void PickUpNitro()
	{
		for (int i = 0; i < m_nitroAnimatorList.Count; i++) {
            if (m_nitroAnimatorList[i].isActiveAndEnabled)
            {
                m_nitroAnimatorList[i].SetTrigger(s_pickupHash);
            }
		}
	}

	public void TutorialPlayNitroHighlight()
	{
		for (int i=0; i < m_nitroAnimatorList.Count; i++) {
            if (m_nitroAnimatorList[i].isActiveAndEnabled)
            {
                m_nitroAnimatorList[i].SetTrigger(s_tutorialHash);
            }
		}
	}

    /// <summary>
    /// Shows the alert and hides it again after one second through a coroutine; if the alert is not
    /// assigned, nothing happens.
    /// </summary>
    public void ShowReliveFullFuelAlert()
    {
        if(m_reliveFullFuelAlert != null)
        {
            m_reliveFullFuelAlert.SetActive(true);
            StartCoroutine(HideReliveFullFuelAlert());
        }
    }

    IEnumerator HideReliveFullFuelAlert()
    {
        yield return new WaitForSeconds(1f);
        m_reliveFullFuelAlert.SetActive(false);
    }

    /// <summary>
    /// For each listed commodity id with a config, clones the template item as a sibling under the
    /// template's parent and initializes it. Ids with no config are skipped, and the template
    /// itself is left unchanged.
    /// </summary>
    public void ShowEndlessInGameCommodity()
    {
        int[] ids = { 91010001, 91020001 };
        for (int i = 0; i < ids.Length; i++)
        {
            CommodityConfig cfg = CommodityManager.Instance.GetCommodity(ids[i]);
            if (cfg == null)
                continue;
            var go = GameObject.Instantiate(m_inGameCommodityItem) as GameObject;
            go.SetActive(true);
            TransformUtils.SetParent(go.transform, m_inGameCommodityItem.transform.parent);
            go.GetComponent<InGameCommodityComponent>().Init(cfg);
        }
    }

    /// <summary>
    /// Hides the whole parent, which covers the template and every clone made by
    /// ShowEndlessInGameCommodity.
    /// </summary>
    public void HideEndlessInGameCommodity()
    {
        m_inGameCommodityItem.transform.parent.gameObject.SetActive(false);
    }
}
