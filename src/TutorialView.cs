/*
 * Runs a tutorial overlay driven by an HTutorial layout component on the same object. Show finds
 * the entry for a type and step, lays out and toggles the overlay widgets from it, and fills
 * title, text and voice from TutorialManager's config. It then places the highlight over a scene
 * target, sizes the mask and starts the fade-in. Update eases Time.timeScale, counts the display
 * time in unscaled seconds, handles presses inside or outside the highlight, and re-aims at the
 * target each frame while CanShowNextTutorial is false. HideTutorial fades out and hands control
 * to TutorialManager.HideTutorial, and completion is reported through
 * TutorialManager.OverTutorial.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 向导界面
/// </summary>
public class TutorialView : MonoBehaviour
{
    #region Global Value

    /// <summary>
    /// 否强制向导的 最大显示时间
    /// </summary>
    private const float NOT_FORCE_DURATION = 3.0f;

    /// <summary>
    /// 用来获取数据
    /// </summary>
    private HTutorial    _mLayout;

    /// <summary>
    /// Plays the tutorial_fade and tutorial_fade_onclick clips; HideTutorial animates only when
    /// this object is active in the hierarchy.
    /// </summary>
    [SerializeField] private Animation  m_animation;

    /// <summary>
    /// 矩形动画播放器
    /// </summary>
    [SerializeField] private Animation  m_animation_Rect;

    /// <summary>
    /// 射灯要操作的物体
    /// </summary>
    [SerializeField] private GameObject m_imgLight;

    /// <summary>
    /// 射灯要操作的物体
    /// </summary>
    [SerializeField] private RectTransform m_rectTrans; 

    /// <summary>
    /// 用来控制向导遮罩的Trans
    /// </summary>
    [SerializeField] private Transform m_fadeTrans;

    /// <summary>
    /// Base width of the fade mask: SetFadeSize divides m_rectTrans width by it, so a 260-wide rect
    /// with the default 130 gives an x scale of 2.
    /// </summary>
    [SerializeField] private float m_rawWidth  = 130;

    /// <summary>
    /// Base height, used the same way: a 65-high rect over 130 gives a y scale of 0.5.
    /// </summary>
    [SerializeField] private float m_rawHeight = 130;

    /// <summary>
    /// Mask fade clip, played forward by ScaleLargen when a tutorial opens and backward by
    /// HideTutorial when it closes.
    /// </summary>
    private const string ANIMATION_FADE = "tutorial_fade";

    /// <summary>
    /// Short feedback clip that ScaleLight restarts each time a blocked press lands outside the
    /// highlight.
    /// </summary>
    private const string ANIMATION_FADE_ONCLICK = "tutorial_fade_onclick";

    private const string ANIMATION_CLICK_OTHER = "scale_largen_tutorial";

    /// <summary>
    /// 时间
    /// </summary>
    private float                            _duration;

    /// <summary>
    /// 属性列表
    /// </summary>
    protected HTutorialData       _data;

    /// <summary>
    /// 当前类别的显示界面
    /// </summary>
    private HTutorialType        _type;

    /// <summary>
    /// 用户组件列表
    /// </summary>
    private List<GameObject> _gos = new List<GameObject>();
    
    /// <summary>
    /// 是否可以显示下一个向导了
    /// </summary>
    [HideInInspector] public bool CanShowNextTutorial = false;

    /// <summary>
    /// Set by a press inside imgPhoto's rect and cleared by a press outside it. A release closes
    /// the tutorial only if the press also started inside, so dragging into the rect does not
    /// count.
    /// </summary>
    private bool m_isClickDownInArea;

    /// <summary>
    /// 播放震动声音
    /// </summary>
    private bool m_clickMaskAudioPlaying = false;

    /// <summary>
    /// 播放震动声音时间
    /// </summary>
    private float m_clickMaskAudioDuring;

    /// <summary>
    /// Seconds of time-scale easing still to run. Update blends toward m_targetTimeScale while this
    /// is above zero and snaps to the target when it reaches zero.
    /// </summary>
    private float m_TimeScaleChangeDuration;
    private const float TIMESCALE_CHANGEDU_DURATION = 0.5f;
    /// <summary>
    /// Time scale that Update eases toward: 0.2 while one of the slowed endless tutorials is open,
    /// and 1 after it hides.
    /// </summary>
    private float m_targetTimeScale = 1.0f;
    #endregion

    /// <summary>
    /// Fetches the HTutorial component on first use and caches it, so every pass-through property
    /// below reads the same layout.
    /// </summary>
    private HTutorial _layout { get { if (_mLayout == null) _mLayout = GetComponent<HTutorial>(); return _mLayout; } }

    #region Global Interface


    /// <summary>
    /// The properties from here to tutorialData forward the layout's fields; type and nextType cast
    /// its stored ints to HTutorialType.
    /// </summary>
    public HTutorialType type
    {
        get { return (HTutorialType)_layout.type; }
    }
    public HTutorialType nextType
    {
        get { return (HTutorialType)_layout.nextType; }
    }


    public int step
    {
        get { return _layout.step; }
    }
    public int nextStep
    {
        get { return _layout.nextStep; }
    }

    public float duration    
    {
        get { return _layout.duration; }
    }

    public bool overTutorialAtOpen
    {
        get { return _layout.overTutorialAtOpen; }
    }
    public bool overTutorialAtClose
    {
        get { return _layout.overTutorialAtClose; }
    }

    public bool canHitOther
    {
        get { return _layout.canHitOther; }
    }
    public bool canHitOtherContinue
    {
        get { return _layout.canHitOtherContinue; }
    }

    public Text txtContent  
    {
        get { return _layout.txtContent; }
    }
    public Text txtName     
    {
        get { return _layout.txtName; }
    }
    public Image imgMask    
    {
        get { return _layout.imgMask; }
    }
    public Image imgPhoto
    {
        get { return _layout.imgPhoto; }
    }
    public Image imgNameBG
    {
        get { return _layout.imgNameBG; }
    }
    public Image imgContentBG
    {
        get { return _layout.imgContentBG; }
    }
    public Image imgHand
    {
        get { return _layout.imgHand; }
    }
    public Image imgDir
    {
        get { return _layout.imgDir; }
    }
    public Image imgHitRect
    {
        get { return _layout.imgHitRect; }
    }

    public HTutorialData[] tutorialData 
    {
        get { return _layout.tutorialData; }
    }

    /// <summary>
    /// Entry last given to _InitUI; it stays null until the first Show that finds data.
    /// </summary>
    public HTutorialData currentData
    {
        get { return _data; }
    }

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Collects the nine overlay widgets that _InitUI shows or hides for each entry. Every one of
    /// these widget references on the layout must be set before Awake runs.
    /// </summary>
    void Awake()
    {
        _gos = new List<GameObject>();
        _gos.Add(imgMask.gameObject);
        _gos.Add(imgPhoto.gameObject);
        _gos.Add(txtContent.gameObject);
        _gos.Add(txtName.gameObject);
        _gos.Add(imgNameBG.gameObject);
        _gos.Add(imgContentBG.gameObject);
        _gos.Add(imgHand.gameObject);
        _gos.Add(imgHitRect.gameObject);
        _gos.Add(imgDir.gameObject);
    }

    /// <summary>
    /// m_TimeScaleChangeDuration is not cleared here, so an ease still pending at disable resumes
    /// in Update once the view is enabled again.
    /// </summary>
    void OnDisable()
    {
        //向导时间暂停的时候，禁用向导。恢复时间流速
        Time.timeScale = 1.0f;
    }



    #endregion

    #region Public Methods

    /// <summary>
    /// When step is above zero, the entry must match both type and step. When step is 0 or below,
    /// the first entry of that type in array order is returned. For entries (A, step 1) and (A,
    /// step 2), step 0 yields the step-1 entry and step 2 yields the second. No match logs an error
    /// and returns null.
    /// </summary>
    public HTutorialData GetTutorialData(HTutorialType type, int step = 0)
    {
        HTutorialData data = null;
        if (step > 0)
        {
            data = Array.Find(tutorialData, delegate(HTutorialData it)
            {
                return (it.type == (int) type && it.step == step);
            });
        }
        else
        {
            data = Array.Find(tutorialData, delegate(HTutorialData it)
            {
                return (it.type == (int)type);
            });
        }

        if (data == null)
        {
            HDebug.LogError("向导 " + type + " : " + step + " 不存在");
        }

        return data;
    }


    /// <summary>
    /// 显示指定的向导数据
    /// </summary>
    /// <param name="type"></param>
    /// <param name="step"></param>
    public void Show(HTutorialType type, int step = 0)
    {
        m_imgLight.SetActive(false);
		
		// Switching to a different type first records the previous type as over, without clearing
		// it. On the first call _type still holds the enum's default value, and that value is
		// passed the same way.
		if (_type != type)
		{
			TutorialManager.Instance.OverTutorial(_type, isClear: false, isRecord: true);
        }

        // _type is updated even when no entry is found, so the next Show compares against this
        // type.
        HTutorialData data = GetTutorialData(type, step);
        _type = type;

        //特殊向导
        if (_type == HTutorialType.Endless_Buy)
        {
            // Sets the manager flag before the data check, so it is raised even if the lookup
            // fails.
            TutorialManager.Instance.IsShowEndlessCountDownTutorial = true;
        }

        if (data != null)
        {
            // Entries flagged overTutorialAtOpen are reported finished as soon as they appear,
            // before any player input.
            if (data.overTutorialAtOpen)
                TutorialManager.Instance.OverTutorial(type, isClear: false, isRecord: true);

			//设置不同向导的时间流速
			SetTimeScale(true);
			// _InitUI must come before the calls below. It stores _data, which SetTarget reads for
			// overTutorialAtClose, and SetTarget then moves widgets that _InitUI had placed from
			// the data.
			_InitUI(data);

			//设置文本和音效
			SetTextAndVoice();
			//设置对应控件
			SetTarget();
			//设置遮罩大小
			SetFadeSize();
        }
        else
        {
            HDebug.LogError("错误：不存在需要显示的向导！");
        }

        // Left false after every Show, so Update keeps calling SetTarget each frame until
        // HideTutorial sets it true.
        CanShowNextTutorial = false;
    }

    /// <summary>
    /// Only the four endless driving types change speed: opening targets 0.2 and hiding targets 1,
    /// each over a 0.5-second ease in Update. Other types leave the time scale and any running ease
    /// untouched.
    /// </summary>
    private void SetTimeScale(bool isToZero)
    {
        if (_type == HTutorialType.Endless_Control || _type == HTutorialType.Endless_PropCar_Coin ||
            _type == HTutorialType.Endless_PropCar_Coming || _type == HTutorialType.Endless_PropCar_Trace)

        {
            m_targetTimeScale = isToZero ? 0.2f : 1f;
            m_TimeScaleChangeDuration = TIMESCALE_CHANGEDU_DURATION;
        }
    }

    private void SetTextAndVoice()
    {
        // Config text replaces whatever _InitUI wrote into the title and content fields, and the
        // content font is fixed at 25. When there is no config, the entry's text stays.
        TutorialVoiceConfig config = TutorialManager.Instance.GetTutorialConfig((int)_type);

        if (config != null)
        {
            txtName.text = config.Title;
            txtContent.text = config.Context;
            txtContent.fontSize = 25;
            // The voice plays only when the config names one and the speech switch reads 1, which
            // is also its default when unset. The clip loads from the Voice/TutorialVoice/ folder
            // followed by that name.
            if (!string.IsNullOrEmpty(config.Voice) && HSwitchManager.GetOrDefault("switch_game_speech",1) == 1)
            {
                string path = String.Format("{0}{1}", "Voice/TutorialVoice/", config.Voice);
                AudioManager.Instance.PlayTutorialClip(Resourcer.LoadAudioClip(path));
            }
        }
    }

    private void SetFadeSize()
    {
        // Scales the mask so its base size matches m_rectTrans: a 390 by 130 rect with the default
        // 130 bases gives a scale of (3, 1, 1). ScaleLargen then restarts the fade from its first
        // frame.
        m_fadeTrans.localScale = new Vector3(m_rectTrans.sizeDelta.x/m_rawWidth,m_rectTrans.sizeDelta.y/m_rawHeight, 1f);
        this.ScaleLargen();
    }

    /// <summary>
    /// 设置向导目标位置
    /// </summary>
    private void SetTarget()
    {
        // Each branch looks up its own target. When the target is missing or inactive, the
        // tutorial hides (for Pause_Control only if it is not yet passed) and, if
        // overTutorialAtClose is set, is recorded as over without clearing. Types with no branch
        // keep the positions that _InitUI set.
        if (_type == HTutorialType.Tutorial_Cap)
        {
            GameObject icomTutorialBonusCar =
                GameObject.Find("UICanvas/_mainmap/map_scroll_rect/map/points/01_california/00_tutorial/city_button/_button_tutorial");

            if (icomTutorialBonusCar == null || (icomTutorialBonusCar.activeInHierarchy == false))
            {
                HideTutorial(true);
                if (_data.overTutorialAtClose)
                    TutorialManager.Instance.OverTutorial(_type,
                        isClear: false, isRecord: true);
            }
            else
            {
                // The button's world position goes through the UI camera to a screen point and
                // then into the canvas rect's local space. That point becomes the anchored
                // position of the photo, the hit rect and the hand.
                Vector3 worldPos = icomTutorialBonusCar.transform.position;
                var camera = TutorialManager.Instance.FindUICamera();
                Vector2 vct;
                // If the screen point cannot be mapped onto the canvas plane, the call returns
                // false and the widgets keep their previous positions.
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    HUIManager.Instance.FindUICanvas().transform as RectTransform,
                    camera.WorldToScreenPoint(worldPos), camera, out vct))
                {
                    imgPhoto.rectTransform.anchoredPosition = vct;
                    imgHitRect.rectTransform.anchoredPosition = vct;
                    imgHand.rectTransform.anchoredPosition = vct + new Vector2(80, 0);
                }
            }
        }
        else if (_type == HTutorialType.Tutorial_Cap_San_Francisco)
        {
            GameObject icomTutorialBonusCar =
                GameObject.Find(
                    "UICanvas/_mainmap/map_scroll_rect/map/points/01_california/01_san_francisco/city_button/_button_3_races");

            if (icomTutorialBonusCar == null || (icomTutorialBonusCar.activeInHierarchy == false))
            {
                HideTutorial(true);
                if (_data.overTutorialAtClose)
                    TutorialManager.Instance.OverTutorial(_type,
                        isClear: false, isRecord: true);
            }
            else
            {
                Vector3 worldPos = icomTutorialBonusCar.transform.position;
                var camera = TutorialManager.Instance.FindUICamera();
                Vector2 vct;
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    HUIManager.Instance.FindUICanvas().transform as RectTransform,
                    camera.WorldToScreenPoint(worldPos), camera, out vct))
                {
                    imgPhoto.rectTransform.anchoredPosition = vct;
                    imgHitRect.rectTransform.anchoredPosition = vct;
                    // Same mapping as the branch above, with the hand placed 80 right and 30 down.
                    imgHand.rectTransform.anchoredPosition = vct + new Vector2(80, -30);
                }
            }
        }
        else if (_type == HTutorialType.NeedFuel)
        {
            Transform parent = RRApplication.Instance.UI.IngameUITransform.Find("HUD/Controls");
            List<Transform> modeParents = new List<Transform>();


            // Collects every child under HUD/Controls named InGameBuy. The first one active in the
            // hierarchy is chosen, then its first active child if it has one, otherwise the
            // InGameBuy object itself.
            CommonFunction.FindChildrenByName(parent, modeParents, "InGameBuy");

            GameObject goItem = null;

            for (int i = 0; i < modeParents.Count; ++i)
            {
                if (modeParents[i].gameObject.activeInHierarchy == true)
                {
                    goItem = modeParents[i].gameObject;

                    for (int m = 0; m < goItem.transform.childCount; ++m)
                    {
                        if (goItem.transform.GetChild(m).gameObject.activeInHierarchy == true)
                        {
                            goItem = goItem.transform.GetChild(m).gameObject;
                            break;
                        }
                    }

                    break;
                }
            }

            if (goItem == null)
            {
                HideTutorial(true);
                if (_data.overTutorialAtClose)
                    TutorialManager.Instance.OverTutorial(_type,
                        isClear: false, isRecord: true);
            }
            else
            {
                Vector3 item_pos = goItem.transform.position;
                imgNameBG.transform.position = item_pos;
                imgDir.transform.position = item_pos;

                // The world position is copied first so both widgets start on the item. The
                // offsets are then in local units: the name background goes 180 left and 120 up,
                // and the arrow 100 right of that background.
                imgNameBG.transform.localPosition += new Vector3(-180, 120);
                imgDir.transform.localPosition = imgNameBG.transform.localPosition + new Vector3(100, 0);
            }
        }
        else if (_type == HTutorialType.CarUpgrade)
        {
            GameObject icmUpgrade =
              GameObject.Find("UICanvas/_mainmap/select_car/bottom_bar/Upgrade_Group/Upgrade/Button_Upgrade");

            if (icmUpgrade == null || (icmUpgrade.activeInHierarchy == false))
            {
                HideTutorial(true);
                if (_data.overTutorialAtClose)
                    TutorialManager.Instance.OverTutorial(_type,
                        isClear: false, isRecord: true);
            }
            else
            {
                // Positions are copied in world space, then only the hand is shifted in local
                // units, 150 right and 20 down of the button.
                imgPhoto.transform.position = icmUpgrade.transform.position;
                imgHitRect.transform.position = icmUpgrade.transform.position;
                imgHand.transform.position = icmUpgrade.transform.position;

                Vector3 localPos = imgHand.transform.localPosition;
                localPos.x += 150f;
                localPos.y -= 20f;

                imgHand.transform.localPosition = localPos;
            }
        }
        else if (_type == HTutorialType.Pause_Control)
        {
            GameObject icmControl =
              GameObject.Find("UICanvas/Options/_options_menu/buttons/_main_buttons/Controls_button");

            if (icmControl == null || (icmControl.activeInHierarchy == false))
            {
                // A missing options button hides the tutorial only while Pause_Control has not
                // been passed; once it is passed, the overlay is left as it is.
                if (!TutorialManager.Instance.IsTutorialPassed(HTutorialType.Pause_Control))
                {
                    HideTutorial(true);
                    if (_data.overTutorialAtClose)
                        TutorialManager.Instance.OverTutorial(_type,
                            isClear: false, isRecord: true);
                }

            }
            else
            {
                imgPhoto.transform.position = icmControl.transform.position;
                imgHitRect.transform.position = icmControl.transform.position;
                imgHand.transform.position = icmControl.transform.position;

                Vector3 localPos = imgHand.transform.localPosition;
                // Hand offset for this button: 80 right and 50 down in local units.
                localPos.x += 80f;
                localPos.y -= 50f;

                imgHand.transform.localPosition = localPos;
            }
        }
        else if (_type == HTutorialType.Endless_PropCar_Trace || _type == HTutorialType.Endless_PropCar_Coming
             ||  _type == HTutorialType.Endless_PropCar_Coin)
        {
            GameObject targetObj = null;
            // Each of the three types points at its own object held by TutorialManager.
            switch (_type)
            {
                case HTutorialType.Endless_PropCar_Trace:
                    targetObj = TutorialManager.Instance.Tutorial_Car_Boss; 
                    break;
                case HTutorialType.Endless_PropCar_Coming:
                    targetObj = TutorialManager.Instance.Tutorial_Car_Coming;
                    break;
                case HTutorialType.Endless_PropCar_Coin:
                    targetObj = TutorialManager.Instance.Tutorial_Score_Coin;
                    break;
            }
            if (targetObj == null || (targetObj.activeInHierarchy == false))
            {
                HideTutorial(true);
                if (_data.overTutorialAtClose)
                    TutorialManager.Instance.OverTutorial(_type,
                        isClear: false, isRecord: true);
            }
            else
            {

                Vector3 worldPos = targetObj.transform.position;

                // These targets are world objects, so they go through the player car camera and
                // WorldToUI, and only the hit rect is moved.
                var camera = RRApplication.Instance.Game.PlayerCarCamera;
                Vector3 vct = TutorialView.WorldToUI(camera, worldPos);
                imgHitRect.rectTransform.anchoredPosition = vct;

            }
        }
    }
    
    
    /// <summary>
    /// Maps a world point to the camera's viewport (0 to 1 on each axis), scales it by the canvas
    /// scaler's reference resolution and moves the origin to the centre. With a 1920 by 1080
    /// reference, viewport (0.75, 0.5) gives (480, 0, 0); depth is dropped.
    /// </summary>
    public static Vector3 WorldToUI(Camera camera, Vector3 pos)
    {
        var canvas = HUIManager.Instance.FindUICanvas();
        CanvasScaler scaler = canvas.GetComponent<CanvasScaler>();
        float widthRadio = scaler.referenceResolution.x;
        float heightRadio = scaler.referenceResolution.y;

        Vector3 tmp = camera.WorldToViewportPoint( pos);
        
        return new Vector3(tmp.x * widthRadio - (widthRadio / 2f), tmp.y * heightRadio - (heightRadio / 2f), 0);
    }
    
    /// <summary>
    /// 设置图片
    /// </summary>    
    private void _OpenTutorialImage(Image widget, HTutorialRectTransfrom data)
    {
        // The entry's content string is handed to SpriteHelper.LoadSprite, and its colour is
        // applied as is.
        widget.sprite = SpriteHelper.LoadSprite(data.content);
        widget.color = data.color;
    }

    /// <summary>
    /// 设置文本
    /// </summary>
    /// <param name="widget"></param>
    /// <param name="data"></param>
    private void _OpenTutorialText(Text widget, HTutorialRectTransfrom data)
    {
        // With a TextLocalize component, the content is used as a localisation key and OnLocalize
        // refreshes the text. The entry's colour and font size are applied only in the plain
        // branch.
        TextLocalize textLocalize = widget.GetComponent<TextLocalize>();

        if (textLocalize != null)
        {
            textLocalize.key = data.content;
            textLocalize.OnLocalize();
        }
        else
        {
            widget.text = data.content;
            widget.color = data.color;
            widget.fontSize = data.fontSize;
        }
    }

    /// <summary>
    /// 设置矩形基本属性
    /// </summary>
    /// <param name="data"></param>
    private void _OpenTutorialRect(Component widget, HTutorialRectTransfrom data)
    {
        // Copies every layout value from the entry; a widget without a RectTransform only logs an
        // error and keeps its layout.
        RectTransform rt = widget.GetComponent<RectTransform>();

        if (rt != null)
        {
            rt.anchoredPosition = data.position;
            rt.sizeDelta = data.size;
            rt.anchorMin = data.anchorMin;
            rt.anchorMax = data.anchorMax;
            rt.pivot = data.pivot;
            rt.localRotation = data.rotation;
            rt.localScale = data.scale;
        }
        else
        {
            HDebug.LogError("Transfrom is Not a RectTransform at component : " + widget.name);
        }
    }

    /// <summary>
    /// 设置界面参数
    /// </summary>
    protected void _InitUI(HTutorialData data)
    {
        // Stored first so that SetTarget and Update read this entry.
        _data = data;

        _OpenTutorialRect(txtName, _data.txtName);
        _OpenTutorialRect(txtContent, _data.txtContent);
        _OpenTutorialRect(imgHitRect, _data.imgHitRect);
        _OpenTutorialRect(imgMask, _data.imgMask);
        _OpenTutorialRect(imgPhoto, _data.imgPhoto);
        _OpenTutorialRect(imgNameBG, _data.imgNameBG);
        _OpenTutorialRect(imgContentBG, _data.imgContentBG);
        _OpenTutorialRect(imgHand, _data.imgHand);
        _OpenTutorialRect(imgDir, _data.imgDir);

        _OpenTutorialText(txtName, _data.txtName);
        _OpenTutorialText(txtContent, _data.txtContent);

        _OpenTutorialImage(imgHitRect, _data.imgHitRect);
        _OpenTutorialImage(imgMask, _data.imgMask);
        _OpenTutorialImage(imgPhoto, _data.imgPhoto);
        _OpenTutorialImage(imgNameBG, _data.imgNameBG);
        _OpenTutorialImage(imgContentBG, _data.imgContentBG);
        _OpenTutorialImage(imgHand, _data.imgHand);
        _OpenTutorialImage(imgDir, _data.imgDir);

        // Each widget ends up active exactly when it is listed in data.activeGameObjects, and
        // SetActive is called only when its state has to change.
        for (int i = 0; i < _gos.Count; ++i)
        {
            if (_gos[i].activeSelf == true)
            {
                if (!Array.Exists(data.activeGameObjects, delegate(GameObject it) { return it == _gos[i]; }))
                    _gos[i].SetActive(false);
            }
            else
            {
                if (Array.Exists(data.activeGameObjects, delegate(GameObject it) { return it == _gos[i]; }))
                    _gos[i].SetActive(true);
            }
        }

        // Forced tutorials use the data duration as given. Non-forced ones with a duration under
        // 0.1 get the 3-second default; otherwise they use the data duration.
        if (TutorialManager.Instance.IsTutorialForce())
        {
            // A forced entry with duration 0 never times out, because Update counts down only
            // while _duration is above zero; it then needs a qualifying click or another hide
            // call.
            _duration = _data.duration;
        }
        else
        {
            if (_data.duration < 0.1f)
                _duration = NOT_FORCE_DURATION;
            else
                _duration = _data.duration;
        }
    }

    /// <summary>
    /// 是否在范围内
    /// </summary>
    private bool _IsInRect()
    {
        // Returns false when no UI camera is found, so every press then counts as outside the
        // highlight.
        var camera = TutorialManager.Instance.FindUICamera();
        if (camera == null)
            return false;

        Vector2 dd;
        var rect = imgPhoto.transform as RectTransform;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, Input.mousePosition,
            camera.GetComponent<Camera>(), out dd);

        var ret = false;
        // The local point is measured from imgPhoto's pivot and the test is symmetric about it, so
        // it matches the visible rect when the pivot is centred. With a 200 by 100 image, the
        // local point (90, -40) is inside and (110, 0) is outside.
        if (Mathf.Abs(dd.x) <= rect.sizeDelta.x / 2.0f)
        {
            if (Mathf.Abs(dd.y) <= rect.sizeDelta.y / 2.0f)
                ret = true;
        }

        return ret;
    }


    #endregion

    #region Private 

    /// <summary>
    /// 隐藏界面
    /// </summary>
    public void HideTutorial(bool isPlayAnim = true)
    {
        //还原向导前的时间流速
        SetTimeScale(false);
 
        // Setting this true stops Update from re-aiming at the target while the overlay fades.
        CanShowNextTutorial = true;
        if (isPlayAnim == true)
        {
            // Animates only when the animation object is active. Otherwise, or when isPlayAnim is
            // false, TutorialManager.HideTutorial runs at once.
            if (this.m_animation.gameObject.activeInHierarchy)
            {
                // Running tutorial_fade from its end at speed -1 plays the opening fade backwards,
                // and OnScaleReduceCR waits for it to finish.
                m_animation[ANIMATION_FADE].normalizedTime = 1f;
                m_animation[ANIMATION_FADE].speed = -1f;
                m_animation.Play(ANIMATION_FADE);
                StartCoroutine(OnScaleReduceCR());
            }
            else
            {
                TutorialManager.Instance.HideTutorial();
            }
        }
        else
        {
            TutorialManager.Instance.HideTutorial();
        }
    }

    /// <summary>
    /// 弹窗点击遮罩区域给的反馈
    /// </summary>
    private void ScaleLight()
    {
        // Stop() with no clip name stops every clip on this Animation, and StopAllCoroutines also
        // cancels any OnScaleReduceCR still waiting. Rewind and Play then restart the feedback
        // from its first frame.
        if (m_animation.IsPlaying(ANIMATION_FADE_ONCLICK))
        {
            m_animation.Stop();
            StopAllCoroutines();
        }

        m_animation[ANIMATION_FADE_ONCLICK].speed = 1f;
        m_animation.Rewind(ANIMATION_FADE_ONCLICK);
        m_animation.Play(ANIMATION_FADE_ONCLICK);
    }

    /// <summary>
    ///遮罩初始展示动画
    /// </summary> 
    private void ScaleLargen()
    {
        // Same restart pattern for the opening fade, which Show triggers through SetFadeSize.
        if (m_animation.IsPlaying(ANIMATION_FADE))
        {
            m_animation.Stop();
            StopAllCoroutines();
        }

        m_animation[ANIMATION_FADE].speed = 1f;
        m_animation.Rewind(ANIMATION_FADE);
        m_animation.Play(ANIMATION_FADE);
    }

    /// <summary>
    /// Polls each frame while the reversed fade runs, then asks TutorialManager to hide the
    /// tutorial.
    /// </summary>
    private IEnumerator OnScaleReduceCR()
    {
        while (m_animation.IsPlaying(ANIMATION_FADE))
        {
            yield return null;
        }

        TutorialManager.Instance.HideTutorial();
    }


    #endregion

    void Update()
    {
        // Each frame moves the scale toward the target by a fraction of the gap equal to the
        // scaled frame time: from 1 toward 0.2 with a 0.016-second frame, the scale becomes
        // 0.9872. Dividing by the time scale approximates real time, so the ease lasts about 0.5
        // real seconds before it snaps to the target.
        if (m_TimeScaleChangeDuration > 0)
        {
            Time.timeScale = Time.timeScale + (m_targetTimeScale - Time.timeScale) * Time.deltaTime;
            m_TimeScaleChangeDuration = m_TimeScaleChangeDuration - ( Time.deltaTime / Time.timeScale);
           
            if (m_TimeScaleChangeDuration <= 0)
            {
                Time.timeScale = m_targetTimeScale;
            }
        }

        // Nothing below runs until Show has stored an entry.
        if (_data == null)
            return;

        //Handle Duration
        var elapseTime = 0f;
        {
            // Tutorial timers run in real time whatever the game speed.
            elapseTime = Time.unscaledDeltaTime;
            // Keeps the click-mask voice from replaying until 2.5 unscaled seconds have passed
            // since it started.
            if (m_clickMaskAudioPlaying)
            {
                m_clickMaskAudioDuring += elapseTime;
                if (m_clickMaskAudioDuring >= 2.5f)
                {
                    m_clickMaskAudioDuring = 0.0f;
                    m_clickMaskAudioPlaying = false;
                }
            }

        }

        // Hanlde EventSystem
        if (Input.GetMouseButtonDown(0))
        {
            // A press inside the highlight is remembered for the release check; a press outside
            // gives feedback only when the entry blocks other hits.
            if (_IsInRect())
            {
                m_isClickDownInArea = true;
            }
            else
            {
                m_isClickDownInArea = false;
                // canHitOther comes from the current entry, while canHitOtherContinue is read
                // through the layout property; if either is true, no feedback is shown.
                if (!_data.canHitOther && !canHitOtherContinue)
                {
                    // The 3-second localised hint and the feedback clip play on every blocked
                    // press. The voice is also limited by the audio cooldown and by the speech
                    // switch, which here accepts any value above 0.
                    HHintPanel.Show(TextLocalization.Localize("tutorial_click_mask"), 3f);
                    this.ScaleLight();
                    if (!this.m_clickMaskAudioPlaying && HSwitchManager.GetOrDefault("switch_game_speech", 1) > 0)
                    {
                        this.m_clickMaskAudioPlaying = true;
                        string path = "Voice/TutorialVoice/click_mask";
                        AudioManager.Instance.PlayTutorialClip(Resourcer.LoadAudioClip(path));
                    }
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A release closes the tutorial when both the press and the release were inside the
            // highlight, or on any release when the entry sets canHitOtherContinue. A click event
            // named after the type is logged, and the tutorial is reported over with clear set
            // when overTutorialAtClose is on.
            if ((_IsInRect() && m_isClickDownInArea) || _data.canHitOtherContinue)
            {
                
                HideTutorial();
                HSDKManager.DlogCustomEventFlow(string.Format("tutorial_{0}_click", _type), string.Empty, string.Empty, string.Empty);
                if (_data.overTutorialAtClose)
                    TutorialManager.Instance.OverTutorial(_type,
                        isClear: true
                        , isRecord: true);
            }
        }
        // Counts down in unscaled time, so a slowed game does not stretch it: the 3-second default
        // closes after about 3 real seconds. Once the value is below zero the check fails, so the
        // timeout fires only once.
        if (_duration > 0)
        {
            _duration -= elapseTime;
            if (_duration < 0)
            {
                HideTutorial(true);
                if (_data.overTutorialAtClose)
                    TutorialManager.Instance.OverTutorial(_type,
                        isClear: true
                        , isRecord: true);
            }
        }

        // Re-aims every frame so the highlight follows targets that move or appear after Show.
        if (!CanShowNextTutorial)
            SetTarget();
    }

    //完成当前的向导
    public void OverTutorial(HTutorialType type)
    {
        // Requests for other types are ignored. Only completion with clear set is reported here;
        // the view itself is not hidden.
        if (type == _type)
        {
            TutorialManager.Instance.OverTutorial(_type,
                isClear: true
                , isRecord: true);
        }
    }

    void OnDestroy()
    {
        // Passes this view to TutorialManager when it is destroyed.
        TutorialManager.Instance.OnTutorialViewDestroy(this);
    }
}
