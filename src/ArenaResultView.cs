/*
 * Drives the arena result screen. Init expects OnEnable to have loaded m_config, then fills both
 * racers' names, avatars, win/lose badges and the entry-fee line, spawns both car models under
 * their anchors, and starts the AI taunt timer and the reward count-up. The count-up coroutine
 * chains into the bottom-bar slide, which then runs the package, task, trial-car and god-car
 * checks. The two car cameras are switched off whenever another panel opens over this one, and
 * each such panel's callback switches them back on. Rematch goes through free-time, currency and
 * strength checks before opening the match panel, and disabling the view destroys the car models
 * and removes the pause key that Init registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.DoctorAudio;
using UnityEngine;
using UnityEngine.UI;

public class ArenaResultView : MonoBehaviour
{
    [SerializeField]
    private Text m_txtName;
    [SerializeField]
    private Text m_entryFee;
    [SerializeField]
    private Text m_leftLevel;
    [SerializeField]
    private Text m_leftMoneyCount;
    [SerializeField]
    private Image m_leftMoneyIcon;
    [SerializeField]
    private RawImage m_leftAvatar;
    [SerializeField]
    private Text m_leftName;
    [SerializeField]
    private GameObject m_leftCoinParent;
    [SerializeField]
    private Text m_rightLevel;
    [SerializeField]
    private Text m_rightMoneyCount;
    [SerializeField]
    private Image m_rightMoneyIcon;
    [SerializeField]
    private RawImage m_rightAvatar;
    [SerializeField]
    private Text m_rightName;
    [SerializeField]
    private GameObject m_rightCoinParent;
    [SerializeField]
    private Text m_totalMoneyCount;
    [SerializeField]
    private Image m_totalMoneyIcon;
    [SerializeField]
    private GameObject m_btnBack;
    [SerializeField]
    private GameObject m_btnRetry;
    [SerializeField]
    private GameObject m_btnMatch;
    [SerializeField]
    private GameObject m_btnShare;
    [SerializeField]
    private GameObject m_btnChangeRoom;
    [SerializeField]
    private RectTransform m_bottomBar;
    [SerializeField]
    private Image m_leftState;
    [SerializeField]
    private Image m_rightState;
    [SerializeField]
    private TimeFields m_txtTime;
    [SerializeField]
    private RawImage m_image_user;
    [SerializeField]
    private Text m_text_userName;
    [SerializeField]
    private Text m_text_useInfo;
    
    [SerializeField]
    private UIAnimationComponent m_uiAnim;

    [SerializeField]
    private GameObject m_btnSpeech;
    [SerializeField]
    private GameObject m_speechParent;
    [SerializeField]
    private GameObject m_leftWordParent;
    [SerializeField]
    private Text m_leftWord;
    [SerializeField]
    private GameObject m_rightWordParent;
    [SerializeField]
    private Text m_rightWord;    
    [SerializeField]
    private Transform m_speechPanel;

    [SerializeField]
    private Transform m_leftCarPos;
    [SerializeField]
    private Transform m_rightCarPos;
    [SerializeField]
    private GameObject m_btn_CloseSpeechButtons;
    
    //像 分享的时候记录一下 
    private string m_last_userword;
    private string m_last_enemyword;

    [SerializeField]
    private CarModelDataList m_carModelDataList;

    /// <summary>
    /// Loaded in OnEnable for StaticData.RallyId; Init reads its name, entry and reward amounts
    /// from it.
    /// </summary>
    RallyConfig m_config;

    /// <summary>
    /// Entry fee and full prize in whichever currency the room uses (diamonds when MaxDiamonds is
    /// above zero, else coins); set by Init and read by the fee text and MoneyAnim.
    /// </summary>
    int m_entryCount;
    int m_winCount;

    int m_randomCount = 0;
    int m_sucessCount = 0;

    bool m_myWin = false;

    /// <summary>
    /// Number of localized taunt keys the AI picks from; Random.Range with ints excludes the upper
    /// bound, so keys run from arena_speech_text_0 to arena_speech_text_4.
    /// </summary>
    private int SPEECH_COUNT = 5;
    [SerializeField]
    private float m_car_size_rate = 0.477f;

    /// <summary>
    /// Time.time when Init started the AI taunt timer; StartEnemySpeech stops repeating once more
    /// than 15 seconds have passed.
    /// </summary>
    float aiSpeechStartTime;

    /// <summary>
    /// Spawned car models, destroyed in OnDisable; either stays null if its car id is empty or has
    /// no entry in m_carModelDataList.
    /// </summary>
    GameObject m_playerCarGo;
    GameObject m_enemyCarGo;

    [SerializeField]
    private Camera m_carCamera_left;
    [SerializeField]
    private Camera m_carCamera_right;

    //结果页面 钱币和钻石的特效
    [SerializeField]
    private GameObject m_coin_left_effect;
    [SerializeField]
    private GameObject m_coin_right_effect;
    [SerializeField]
    private GameObject m_diamond_left_effect;
    [SerializeField]
    private GameObject m_diamond_right_effect;

    [SerializeField]
    private GameObject m_button_god_car;

    /// <summary>
    /// Package offer for the enemy's car, set by SetNeedGodCarButton and read by
    /// OnButtonGodCarClick to choose which purchase panel to open.
    /// </summary>
    private int m_carPackageId;
    /// <summary>
    /// Coin or diamond effect on the winner's side, picked by Init and toggled by MoneyAnim, which
    /// assumes Init has already set it.
    /// </summary>
    private GameObject m_effect;
    
    /// <summary>
    /// Wires each button handler once, hides retry and the god-car button, and shows the player's
    /// race time and profile.
    /// </summary>
    private void Start()
    {            
            UIEventListener.Get(m_btnBack).onClick = OnBackClicked;

            UIEventListener.Get(m_btnMatch).onClick = OnRematchClicked;

            UIEventListener.Get(m_btnShare).onClick = OnShareClicked;

            UIEventListener.Get(m_btnChangeRoom).onClick = OnChangeRoomClicked;

            UIEventListener.Get(m_btnSpeech).onClick = OnMySpeechBtnClicked;

            UIEventListener.Get(m_btn_CloseSpeechButtons).onClick = OnCloseSpeechBtnClicked;

            UIEventListener.Get(m_button_god_car).onClick = OnButtonGodCarClick;

            m_btnRetry.SetActive(false);

            PlayerCar player = RRApplication.Instance.Game.PlayerCar;

            // TimeSpan splits the total into components: for 83.456 s the labels read 01' 23'' 45,
            // with milliseconds divided by 10 into hundredths. Minutes is only the minutes
            // component, so whole hours are not shown.
            TimeSpan time = TimeSpan.FromSeconds(player.LapTimes.TotalTime);

            m_txtTime.txtMinutes.text = string.Format("{0:00}'", time.Minutes);
            m_txtTime.txtSeconds.text = string.Format("{0:00}''", time.Seconds);
            m_txtTime.txtMillis.text = string.Format("{0:00}", time.Milliseconds / 10);

            SpriteHelper.SetPhoto(m_image_user, HAccountManager.Instance.Avatar, true);
            m_text_userName.text = HAccountManager.Instance.Nickname;
            m_button_god_car.SetActive(false);
    }


    /// <summary>
    /// Reloads the config on every activation, so Init must run while the view is enabled for
    /// m_config to match the current rally.
    /// </summary>
    void OnEnable()
    {
        m_config = ArenaManager.Instance.GetConfig(StaticData.RallyId);
    }

    /// <summary>
    /// win is from the local player's side: the left half always shows the player and the right
    /// half the current AI.
    /// </summary>
    public void Init(bool win)
    {
        m_myWin = win;
        //通知切到下一个静区
        RRApplication.Instance.Game.NotifyResultsShown();

        m_txtName.text = m_config.RallyName;

        m_leftName.text = HAccountManager.Instance.Nickname;

        SpriteHelper.SetPhoto(m_leftAvatar, HAccountManager.Instance.Avatar, true);


        PlayerBaceInfo currentAI = ArenaManager.Instance.GetCurrentAi();

        m_rightName.text = currentAI.nickname;

        SpriteHelper.SetPhoto(m_rightAvatar, currentAI.avatar, true);

        m_btnSpeech.SetActive(true);
        m_speechParent.SetActive(false);
        m_leftWordParent.SetActive(false);

        m_coin_left_effect.SetActive(false);
        m_coin_right_effect.SetActive(false);
        m_diamond_left_effect.SetActive(false);
        m_diamond_right_effect.SetActive(false);

        // Only the winner's coin group is visible; MoneyAnim still updates both counters.
        m_leftCoinParent.SetActive(win);
        m_rightCoinParent.SetActive(!win);

        if (win)
        { 
            m_leftState.sprite = SpriteHelper.LoadSprite("common", "ICON_RALLY_WINNER");
            m_rightState.sprite = SpriteHelper.LoadSprite("common", "ICON_RALLY_LOSER");
            // The share button appears only after a win, and then only when ShareManager allows
            // arena sharing.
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
            m_leftState.sprite = SpriteHelper.LoadSprite("common", "ICON_RALLY_LOSER");
            m_rightState.sprite = SpriteHelper.LoadSprite("common", "ICON_RALLY_WINNER");
            m_btnShare.gameObject.SetActive(false);
        }

        m_leftState.SetNativeSize();
        m_rightState.SetNativeSize();

        m_leftMoneyCount.text = "0";
        m_rightMoneyCount.text = "0";

        // A room with any diamond prize is treated as a diamond room for icons, amounts and
        // effect; otherwise coins are used throughout.
        if (m_config.MaxDiamonds > 0)
        {
            m_totalMoneyIcon.sprite = SpriteHelper.LoadSprite("common", "ICON_RALLY_REWARD_DIAMONDS");
            m_leftMoneyIcon.sprite = SpriteHelper.GetDiamondSprite();
            m_rightMoneyIcon.sprite = SpriteHelper.GetDiamondSprite();
            m_totalMoneyCount.text = m_config.MaxDiamonds.ToString();
            m_entryCount = m_config.EntryDiamonds;
            m_winCount = m_config.MaxDiamonds;

			if(win)
			{
                m_effect = m_diamond_left_effect;
			}
			else
			{
                m_effect = m_diamond_right_effect;
			}
        }
        else
        {
            m_totalMoneyIcon.sprite = SpriteHelper.LoadSprite("common", "ICON_RALLY_REWARD_COINS");
            m_leftMoneyIcon.sprite = SpriteHelper.GetCoinSprite();
            m_rightMoneyIcon.sprite = SpriteHelper.GetCoinSprite();
            m_totalMoneyCount.text = m_config.MaxCoins.ToString();
            m_entryCount = m_config.EntryCoins;
            m_winCount = m_config.MaxCoins;

            if (win)
            {
                m_effect = m_coin_left_effect;
            }
            else
            {
                m_effect = m_coin_right_effect;
            }
        }

        // The percentage is the share of the two entry fees not paid out as prize: with entry 100
        // and prize 180, (200 - 180) / 200 = 0.1, which {0:p0} shows as 10% in the current
        // culture's format.
        m_entryFee.text = TextLocalization.Localize("arena_entryfee_cost") + string.Format("{0:p0}", (m_entryCount * 2f - m_winCount) / (m_entryCount * 2.0f));

        InitCarModel();

        InitSpeechButtons();

        aiSpeechStartTime = Time.time;

        // Taunt interval in seconds: 5 after a player win and 2.2 after a loss, so a losing player
        // hears the AI more often.
        float jiange = m_myWin ? 5 : 2.2f;

        // The first call comes at once; the method name string here and in CancelInvoke must match
        // StartEnemySpeech exactly.
        InvokeRepeating("StartEnemySpeech", 0, jiange);

        StartCoroutine(MoneyAnim());

        // Registers a pause key named after the result; OnDisable deletes the same key, which
        // relies on m_myWin not changing in between.
        if(m_myWin)
        {
            DlogPauseCollectionHelper.Register("arena_win_pause");
        }
        else
        {
            DlogPauseCollectionHelper.Register("arena_lose_pause");
        }

    }

    /// <summary>
    /// Shows the god-car button only when the player does not own the enemy's car and
    /// ActivityManager maps that car to a package id above zero that is one of the four listed ids,
    /// or to 89010023 while the player owns car 10190. Every other case hides it, and each time it
    /// is shown an event is logged with the enemy car id.
    /// </summary>
    void SetNeedGodCarButton()
    {
        int carId = CarConfigManager.Instance.GetIntId(RRApplication.Instance.Game.ArenaEnemyCarId);
        if(!CarConfigManager.Instance.HasCar(carId))
        {
            m_carPackageId = ActivityManager.instance.GetCarPackageId(carId);

            if(m_carPackageId > 0)
            {
                if(m_carPackageId == 89010008 || m_carPackageId == 89010005 || m_carPackageId == 89010007 || m_carPackageId == 89010014)
                {
                    m_button_god_car.SetActive(true);
                    HSDKManager.DlogCustomEventFlow("arena_enemy_car_show", carId.ToString(), string.Empty, string.Empty);
                }
                else if(m_carPackageId == 89010023)
                {
                    if(CarConfigManager.Instance.HasCar(10190))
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
        else
        {
            m_button_god_car.SetActive(false);
        }
    }

    /// <summary>
    /// Turns off the car cameras and opens the panel for the stored package id; every branch passes
    /// OnGodCarFinish, which turns them back on.
    /// </summary>
    void OnButtonGodCarClick(GameObject go)
    {
        SetCarCameraActive(false);
        if(m_carPackageId == 89010008)
        {
            HUIManager.Instance.ShowVipPopupView(OnGodCarFinish);
        }
        else if(m_carPackageId == 89010007)
        {
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Royal, OnGodCarFinish);
        }
        else if(m_carPackageId == 89010023)
        {
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Enzo, OnGodCarFinish);
        }
        else if(m_carPackageId == 89010005)
        {
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Infinity, OnGodCarFinish);
        }
        else if(m_carPackageId == 89010014)
        {
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Fury, OnGodCarFinish);
        }
    }

    /// <summary>
    /// Re-running the button check after the panel closes hides the button if the purchase gave the
    /// player the car.
    /// </summary>
    void OnGodCarFinish()
    {
        SetCarCameraActive(true);
        SetNeedGodCarButton();
    }

    /// <summary>
    /// The elapsed-time check comes first so the repeat stops even while the view is inactive, and
    /// the call that cancels still goes on to maybe speak. With a 2.2 s interval, calls come at
    /// roughly 0, 2.2 and so on up to 13.2 s, and the call near 15.4 s cancels but still runs once.
    /// </summary>
    void StartEnemySpeech()
    {
        if((Time.time - aiSpeechStartTime) > 15)
        {
            CancelInvoke("StartEnemySpeech");
        }

        // StartCoroutine cannot start a coroutine on an inactive object, so ticks while hidden are
        // dropped.
        if(gameObject.activeInHierarchy == false)
        {
            return;
        }

        StartCoroutine(InitEnemySpeech());
    }

    /// <summary>
    /// Waits one frame, then speaks with probability 0.4 when the AI won and 0.2 when it lost,
    /// using a uniform value between 0 and 1.
    /// </summary>
    IEnumerator InitEnemySpeech()
    {
        bool enemyWin = !m_myWin;
        yield return null;

        float ran = UnityEngine.Random.Range(0f, 1f);

        bool say = false;

        if(enemyWin)
        {
            if(ran < 0.4)
            {
                say = true;
            }
        }
        else
        {
            if(ran < 0.2)
            {
                say = true;
            }
        }
        if(say)
        {
            // The shown line is saved for sharing and hidden by HidRightWord two seconds later.
            int sayIndex = UnityEngine.Random.Range(0, SPEECH_COUNT);
            m_rightWord.text = TextLocalization.Localize("arena_speech_text_" + sayIndex);
            m_rightWordParent.SetActive(true);
            m_last_enemyword = m_rightWord.text;
            Invoke("HidRightWord", 2);
        }
    }

    /// <summary>
    /// Each child of m_speechPanel is a taunt button; its GameObject name becomes the suffix of the
    /// localization key in OnSpeechBtnItemClicked, so children must be named to match existing
    /// keys.
    /// </summary>
    void InitSpeechButtons()
    {
        for (int i = 0; i < m_speechPanel.childCount; i++)
        {
            UIEventListener.Get(m_speechPanel.GetChild(i).gameObject).onClick = OnSpeechBtnItemClicked;
        }
    }

    /// <summary>
    /// Closes the taunt menu, shows the chosen line over the player's side, saves it for sharing
    /// and schedules HidLeftWord, which brings the speech button back after two seconds.
    /// </summary>
    void OnSpeechBtnItemClicked(GameObject go)
    {
        m_speechParent.SetActive(false);
        m_leftWord.text = TextLocalization.Localize("arena_speech_text_" + go.name);
        DoctorAudio.Play("sfx_ui_entermenu", false);
        m_leftWordParent.SetActive(true);
        m_last_userword = m_leftWord.text;
        Invoke("HidLeftWord", 2);
    }
    void HidLeftWord()
    {
        m_leftWordParent.SetActive(false);
        m_btnSpeech.SetActive(true);
    }

    void HidRightWord()
    {
        m_rightWordParent.SetActive(false);
    }

    /// <summary>
    /// Hides the speech button while the taunt menu is open and plays the menu's buttonFly
    /// animation, so the menu object needs an Animation component with that clip.
    /// </summary>
    void OnMySpeechBtnClicked(GameObject go)
    {
        m_btnSpeech.SetActive(false);
        m_speechParent.SetActive(true);

        DoctorAudio.Play("sfx_ui_entermenu", false);
        Animation anim = m_speechParent.GetComponent<Animation>();
        anim.Play("buttonFly");
    }
    void OnCloseSpeechBtnClicked(GameObject go)
    {
        m_btnSpeech.SetActive(true);
        m_speechParent.SetActive(false);
    }

    /// <summary>
    /// Builds the left model from the player's arena car id and the right from the enemy's; an
    /// empty id only logs and leaves that side without a model.
    /// </summary>
    void InitCarModel()
    {
        string playerCarId = RRApplication.Instance.Game.ArenaPlayerCarId;
        string enemyCarId = RRApplication.Instance.Game.ArenaEnemyCarId;
        if (!string.IsNullOrEmpty(playerCarId))
        {
            m_playerCarGo = CreateCarModal(m_leftCarPos, playerCarId);
        }
        else
        {
            HDebug.Log("<color=#00ff00>playerCarId is null:"+ playerCarId +"</color>");
        }

        if (!string.IsNullOrEmpty(enemyCarId))
        {
            m_enemyCarGo = CreateCarModal(m_rightCarPos, enemyCarId);
        }
        else
        {
            HDebug.Log("<color=#00ff00>enemyCarId is null:"+ enemyCarId +"</color>");
        }
    }

    /// <summary>
    /// Looks the id up in m_carModelDataList by ItemId and returns null if nothing matches.
    /// </summary>
    GameObject CreateCarModal(Transform carPos, string carId)
    {
        CarModel model = m_carModelDataList.CarModels.Find(delegate (CarModel _model)
        {
            return _model.ItemId == carId;
        });

        GameObject go = null;

        if (model != null)
        {
            // The car's own Animation, if the prefab has one, is disabled so it does not autoplay;
            // "select_car" is played on it later.
            go = GameObject.Instantiate(model.ModelPrefab, Vector3.zero, Quaternion.identity);
            Animation _anim = go.GetComponent<Animation>();

            if (_anim != null)
            {
                _anim.enabled = false;
            }

            // worldPositionStays false keeps the prefab's local position, so the model sits
            // relative to the anchor.
            go.transform.SetParent(carPos, false);

            // The model and its children take the anchor's layer, so they are drawn by whichever
            // camera renders that layer.
            int layer = carPos.gameObject.layer;
            CommonFunction.SetLayer(go.transform, layer);
            CarConfigManager.Instance.AddCarEffect(carId, go, m_car_size_rate);

            if (_anim != null)
            {
                _anim.Play("select_car");
            }

            // Children of root/sub_root whose names contain _lights are collected first and
            // destroyed afterwards, so the index loop walks an unchanged child list.
            Transform sub_root = go.transform.Find("root/sub_root");

            if(sub_root != null)
            {
                List<GameObject> gos = new List<GameObject>();
                for(int i=0; i<sub_root.childCount; i++)
                {
                    GameObject childGo = sub_root.GetChild(i).gameObject;
                    if(childGo.name.Contains("_lights"))
                    {
                        gos.Add(childGo);
                    }
                }

                for(int i=0; i<gos.Count; i++)
                {
                    Destroy(gos[i]);
                }
            }
        }
        return go;
    }

    /// <summary>
    /// Passes the last lines from both sides, which may be null, and the AI's profile to the share
    /// panel; the car cameras stay off until OnShareComplete.
    /// </summary>
    void OnShareClicked(GameObject go)
    {
        DoctorAudio.Play("sfx_ui_entermenu", false);
        SetCarCameraActive(false);
        PlayerBaceInfo currentAI = ArenaManager.Instance.GetCurrentAi();
        ShareArenaGameView view = HUIManager.Instance.ShowPanel<ShareArenaGameView>("ShareArenaGamePanel", true);
        if (view != null)
        {
            view.Init(m_last_userword, m_last_enemyword, currentAI.nickname, currentAI.avatar, OnShareComplete);
        }
    }

    /// <summary>
    /// Both car cameras are toggled together; they are off while another panel covers this view.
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
    /// Counts the prize across in about ten steps. addOffset is the prize divided by 10, rounded
    /// up: for 25 it is 3, so the pot shows 25, 22 ... 1 while each side shows 0, 3 ... 24, nine
    /// ticks in all, before the exact values are set. A prize of zero skips the loop, and the
    /// bottom bar slides in afterwards.
    /// </summary>
    IEnumerator MoneyAnim()
    {
        yield return new WaitForSeconds(1);
        m_effect.SetActive(false);
        // Switching the effect off first restarts it even if it is already active.
        m_effect.SetActive(true);
        int orgCount = m_winCount;
        int addCount = 0;
        int addOffset = Mathf.CeilToInt((float)m_winCount/10);

        while (orgCount > 0)
        {
            yield return new WaitForSeconds(0.1f);
            m_leftMoneyCount.text = addCount.ToString();
            m_rightMoneyCount.text = addCount.ToString();
            m_totalMoneyCount.text = orgCount.ToString();
            orgCount -= addOffset;
            addCount += addOffset;
            DoctorAudio.Play("sfx_ui_trackcoinscaught", false);
        }

        m_leftMoneyCount.text = m_winCount.ToString();
        m_rightMoneyCount.text = m_winCount.ToString();
        m_totalMoneyCount.text = "0";
        DoctorAudio.Play("sfx_ui_trackcoinscaught", false);
        m_effect.SetActive(false);
        StartCoroutine(BottomBarAnim(m_bottomBar, new Vector2(0, -336), new Vector2(0, 0), 0.25f));
    }


    /// <summary>
    /// 底栏图片直线移动动效
    /// </summary>
    /// <param name="p_transform">动画对象</param>
    /// <param name="startPos">起点</param>
    /// <param name="endPos">终点</param>
    /// <param name="time">时间</param>
    private IEnumerator BottomBarAnim(RectTransform p_transform, Vector2 startPos, Vector2 endPos, float time)
    {
        // Moves at constant speed from startPos: for (0, -336) to (0, 0) over 0.25 s, speedY is
        // 1344 per second, so at 0.1 s the bar sits at y = -201.6. The last frame ends short of
        // time, hence the snap to endPos after the loop.
        float moveTime = 0;
        float speedX = (endPos.x - startPos.x) / time;
        float speedY = (endPos.y - startPos.y) / time;
        while (moveTime < time)
        {
            float deltaX = speedX * moveTime;
            float deltaY = speedY * moveTime;
            p_transform.anchoredPosition = new Vector2(startPos.x + deltaX, startPos.y + deltaY);
            moveTime += Time.deltaTime;
            yield return null;
        }
        p_transform.anchoredPosition = endPos;
        // After the slide a package popup may show, and its callback then offers the task popup.
        // If a task panel opens, the cameras stay off until it closes; otherwise they come back
        // and the trial-car purchase check runs. The flag check below turns the cameras off while
        // a package popup is showing.
        ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.ArenaEnd,()=>{
            if(TaskManager.instance.CheckAndShowTaskPopPanel(()=>{
                SetCarCameraActive(true);
                CheckBuyTrialCar();})) {
                SetCarCameraActive(false);
            }else{
                SetCarCameraActive(true);
                CheckBuyTrialCar();
            }           
        });
        if(ActivityManager.instance.PopupShowFlag){
            SetCarCameraActive(false);
        }

        // After a loss, a trial offer not yet triggered is armed for the next rematch, and the
        // god-car button is evaluated.
        if(!m_myWin)
        {
            if(ActivityManager.instance.TrialCar_step_arena == TrialCarStep.NotTrigger)
            {
                ActivityManager.instance.TrialCar_step_arena = TrialCarStep.NeedTrail;
            }
            SetNeedGodCarButton();
        }
    }

    /// <summary>
    /// Acts only on NeedShowBuy: it clears the trial flag, marks the step Over so the offer comes
    /// once per cycle, and shows the buy offer with the cameras off until it closes.
    /// </summary>
    void CheckBuyTrialCar()
    {
        if(ActivityManager.instance.TrialCar_step_arena == TrialCarStep.NeedShowBuy)
        {
            StaticData.IsTrialCar = false;
            SetCarCameraActive(false);
            ActivityManager.instance.TrialCar_step_arena = TrialCarStep.Over;
            ActivityManager.instance.ShowBuyTrialCar(()=>{
                SetCarCameraActive(true);
            });
        }
    }

    void EnterGame()
    {
        CurrencyManager.Instance.ContuseStrength(null);
        RRAudio.PlayRaceOrTotalScoreSound();
        LoadingManager.LoadScene(EProjectScene.Game, 0, false);
    }
    void OnBackClicked(GameObject go)
    {
        DoctorAudio.Play("sfx_ui_backmenu", false);
        LoadingManager.LoadScene(EProjectScene.Map, 0, false);
    }

    /// <summary>
    /// Used only after a loss: while the trial step is NotTrigger or NeedTrail and the arena has a
    /// trial car, shows the trial panel, whose callback moves the step to NeedShowBuy and opens
    /// matchmaking; otherwise opens matchmaking directly.
    /// </summary>
    void CheckNeedTrailCar()
    {
        if(ActivityManager.instance.TrialCar_step_arena == TrialCarStep.NotTrigger
        || ActivityManager.instance.TrialCar_step_arena == TrialCarStep.NeedTrail)
        {
            int carId = ActivityManager.instance.GetTrialCar(TrialCarPlace.Arena);
            if(carId > 0)
            {
                TrailCarView view = HUIManager.Instance.ShowPanel<TrailCarView>("UI_TrailCar", true);
                view.Inti(carId, ()=>{
                    ActivityManager.instance.TrialCar_step_arena = TrialCarStep.NeedShowBuy;
                    DoGoArenaMatchPanel();
                });
            }
            else
            {
                DoGoArenaMatchPanel();
            }
        }
        else
        {
            DoGoArenaMatchPanel();
        }
    }

    /// <summary>
    /// Loads the map scene with true as the third argument, where OnBackClicked passes false.
    /// </summary>
    void OnChangeRoomClicked(GameObject go)
    {
        DoctorAudio.Play("sfx_ui_backmenu", false);
        LoadingManager.LoadScene(EProjectScene.Map, 0, true);
        HSDKManager.DlogCustomEventFlow("arena_change_room_btn", string.Empty, string.Empty, string.Empty);
    }

    /// <summary>
    /// A free-time value of zero or less goes straight to matchmaking without any currency check.
    /// </summary>
    void OnRematchClicked(GameObject go)
    {
        HSDKManager.DlogCustomEventFlow("arena_rematch_btn", string.Empty, string.Empty, string.Empty);
        DoctorAudio.Play("sfx_ui_entermenu", false);
        RallyConfig config = ArenaManager.Instance.GetConfig(StaticData.RallyId);
        long freeTimeSeconds = ArenaManager.Instance.GetFreeTimeSeconds(config.RallyId);
        if (freeTimeSeconds <= 0)
        {
            GoArenaMatchPanel();
        }
        else
        {
            // Both currencies are checked, since a room sets either coin or diamond entry. The
            // shortfall prompt picks coins if they fall short, otherwise diamonds.
            if (CurrencyManager.Instance.GetCoin() >= config.EntryCoins && CurrencyManager.Instance.GetDiamond() >= config.EntryDiamonds)
            {
                GoArenaMatchPanel();
            }
            else if (CurrencyManager.Instance.GetCoin() < config.EntryCoins)
            {
                CurrencyManager.Instance.NotEnoughCoin(config.EntryCoins - CurrencyManager.Instance.GetCoin(), (success) =>
                {
                    if (success)
                    {
                        GoArenaMatchPanel();
                    }
                }, false);
            }
            else
            {
                CurrencyManager.Instance.NotEnoughDiamond(config.EntryDiamonds - CurrencyManager.Instance.GetDiamond(), (success) =>
                {
                    if (success)
                    {
                        GoArenaMatchPanel();
                    }
                }, false);
            }
        }
    }
    /// <summary>
    /// Opens the match panel with Init(true) and plays its entry animation; the panel needs a
    /// UIAnimationComponent.
    /// </summary>
    void DoGoArenaMatchPanel()
    {
        ArenaMatchView view1 = HUIManager.Instance.ShowPanel<ArenaMatchView>("ArenaMatchPanel", true);
        view1.Init(true);
        UIAnimationComponent animComponent= view1.GetComponent<UIAnimationComponent>();
        animComponent.PlayForward1x("select_panel_in");
    }

    /// <summary>
    /// Needs at least one strength point, otherwise the add-strength panel opens and this view
    /// stays. On success the view is hidden first, which triggers OnDisable and destroys both car
    /// models, then matchmaking opens, going through the trial check after a loss.
    /// </summary>
    void GoArenaMatchPanel()
    {
        if (CurrencyManager.Instance.GetStrength().Strength < 1)
        {
            HUIManager.Instance.ShowAddStrengthPanel(null, false, null, false);
        }
        else
        {
            gameObject.SetActive(false);
            if(m_myWin == false)
            {
                CheckNeedTrailCar();
            }
            else
            {
                DoGoArenaMatchPanel();
            }
        }
    }

    /// <summary>
    /// Cleans up what Init created: the two car models and the pause key named after the result.
    /// </summary>
    void OnDisable()
    {
        Destroy(m_playerCarGo);
        Destroy(m_enemyCarGo);

        if(m_myWin)
        {
            DlogPauseCollectionHelper.Delete("arena_win_pause");
        }
        else
        {
            DlogPauseCollectionHelper.Delete("arena_lose_pause");
        }
    }
    /// <summary>
    /// Groups the three race-time labels that Start fills.
    /// </summary>
    [Serializable]
    public struct TimeFields
    {
        public Text txtMinutes;
        public Text txtSeconds;
        public Text txtMillis;

    }


}
