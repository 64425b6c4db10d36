/*
 * Runs a one-on-one arena matchmaking screen. OnEnable loads the rally config, and Init then fills
 * in the local player's side: name, avatar, entry stake in diamonds or coins, and car model. Init
 * then starts a countdown while an AI opponent is requested through ArenaManager. The request
 * callback only records flags. The once-per-second CountDown tick reads those flags and the
 * remaining time to decide between revealing the opponent, showing a retry modal, or timing out.
 * On success, MoneyAnim moves both stakes into the pot and EnterGame loads the race scene; Close
 * tears the view down instead.
 */
using System;
using System.Collections;
using Branevia.HorizonChase.UINavigation.Context;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Branevia;
using Branevia.HorizonChase;
using System.Collections.Generic;
using Branevia.DoctorAudio;

    public class ArenaMatchView : MonoBehaviour
    {
        #region Inspector
        [SerializeField]
        private Text m_txtName;

        [SerializeField]
        private Text m_time;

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
        private Text m_quistion;

        [SerializeField]
        private Text m_totalMoneyCount;

        [SerializeField]
        private Image m_totalMoneyIcon;

        [SerializeField]
        private Transform m_LoadingImg;

        [SerializeField]
        private CarModelDataList m_carModelDataList;
        [SerializeField]
        private Transform m_left_car_pos;
        [SerializeField]
        private Transform m_right_car_pos;

        [SerializeField] private Camera m_left_car_camera;
        [SerializeField] private Camera m_right_car_camera;

        [SerializeField] private GameObject m_loadingEffect;

        [SerializeField] private SimpleRotation m_right_car_circle;

        [SerializeField]
        private float m_car_size_rate = 0.275f;

        #endregion

        #region Private Variable

        /// <summary>
        /// Starting value in seconds for the countdown; CountDown decrements it once per second.
        /// </summary>
        private const int DOWNCOUNT = 30;
        private RallyConfig m_config;
        private int m_countDown;
        private int m_randomCount;
        /// <summary>
        /// Countdown value at or below which a successful match may be revealed. For example, a
        /// random 5 gives 30 - 5 = 25, so the opponent appears no sooner than 5 ticks in.
        /// </summary>
        private int m_sucessCount;
        private IEnumerator m_loadingAnim;
        private int m_moneyCount;

        /// <summary>
        /// Set by InitOtherPlayer when the AI request answers, and cleared by StartCountDown so a
        /// retry waits for a fresh reply.
        /// </summary>
        private bool m_matchCallback;
        private bool m_matchSuccess;
        private GameObject playerCarModel;
        private GameObject enemyCarModel;
        private string m_playerCarId;

        private GameObject m_left_Effect;
        private GameObject m_right_Effect;
        private bool _isInited;
        #endregion

        /// <summary>
        /// m_config must be loaded here before Init runs, because InitMyinfo reads it. The car
        /// cameras come back on after 0.7 s through Invoke by method name, so renaming
        /// ShowCarCamera silently stops that call.
        /// </summary>
        private void OnEnable()
        {
            m_config = ArenaManager.Instance.GetConfig(StaticData.RallyId);
            m_left_car_camera.enabled = false;
            m_right_car_camera.enabled = false;
            Invoke("ShowCarCamera", 0.7f);
            if (UINavContextManager.Instance != null)
            {
                UINavContextManager.Instance.SetActive(false);
            }

        }

        /// <summary>
        /// Gives navigation back to the UI context that OnEnable switched off while this view is
        /// shown.
        /// </summary>
        private void OnDisable()
        {
            if (UINavContextManager.Instance != null)
            {
                UINavContextManager.Instance.SetActive(true);
            }
        }

        private void ShowCarCamera()
        {
            m_left_car_camera.enabled = true;
            m_right_car_camera.enabled = true;
        }

        /// <summary>
        /// Guarded so a second call does nothing. All children of both money icons, which include
        /// the fly effects, are hidden first so that only the pair picked in InitMyinfo is ever
        /// shown.
        /// </summary>
        public void Init(bool inGame)
        {
            if (_isInited)
            {
                return;
            }
            _isInited = true;

            for (int i = 0; i < m_leftMoneyIcon.transform.childCount; i++)
                m_leftMoneyIcon.transform.GetChild(i).gameObject.SetActive(false);
            for (int i = 0; i < m_rightMoneyIcon.transform.childCount; i++)
                m_rightMoneyIcon.transform.GetChild(i).gameObject.SetActive(false);
            m_loadingEffect.SetActive(false);
            InitMyinfo(inGame);
        }

        private void InitMyinfo(bool inGame)
        {
            m_right_car_circle.enabled = false;
            m_txtName.text    = m_config.RallyName;
            m_totalMoneyCount.text = "0";

            m_time.text = TextLocalization.Localize("arena_match_time");

            m_leftName.text = HAccountManager.Instance.Nickname;
            SpriteHelper.SetPhoto(m_leftAvatar, HAccountManager.Instance.Avatar);

            m_rightAvatar.texture = null;
            m_rightName.text     = string.Empty;
            m_quistion.gameObject.SetActive(false);

            m_moneyCount = 0;

            // Diamonds take precedence: if EntryDiamonds is above zero the coin entry is ignored,
            // and otherwise coins are used even when EntryCoins is 0. m_moneyCount keeps the
            // per-player stake that MoneyAnim later counts down.
            if (m_config.EntryDiamonds > 0)
            {
                m_totalMoneyIcon.sprite = SpriteHelper.LoadSprite("common", "ICON_RALLY_REWARD_DIAMONDS");
                m_leftMoneyIcon.sprite = SpriteHelper.GetDiamondSprite();
                m_rightMoneyIcon.sprite = SpriteHelper.GetDiamondSprite();
                m_leftMoneyCount.text = m_config.EntryDiamonds.ToString();
                m_rightMoneyCount.text = m_config.EntryDiamonds.ToString();
                m_moneyCount = m_config.EntryDiamonds;
                
                // Effect children are found by name, with separate in-game and map variants; a
                // missing child makes Find return null and the .gameObject access throw.
                if(inGame)
                {
                    m_left_Effect = m_leftMoneyIcon.transform.Find("diamond_fly_right_in_game").gameObject;
                    m_right_Effect = m_rightMoneyIcon.transform.Find("diamond_fly_left_in_game").gameObject;
                }
                else
                {
                    m_left_Effect = m_leftMoneyIcon.transform.Find("diamond_fly_right_map").gameObject;
                    m_right_Effect = m_rightMoneyIcon.transform.Find("diamond_fly_left_map").gameObject;
                }
            }
            else
            {
                m_totalMoneyIcon.sprite = SpriteHelper.LoadSprite("common", "ICON_RALLY_REWARD_COINS");
                m_leftMoneyIcon.sprite = SpriteHelper.GetCoinSprite();
                m_rightMoneyIcon.sprite = SpriteHelper.GetCoinSprite();
                m_leftMoneyCount.text = m_config.EntryCoins.ToString();
                m_rightMoneyCount.text = m_config.EntryCoins.ToString();
                m_moneyCount = m_config.EntryCoins;

                
                if(inGame)
                {
                    m_left_Effect = m_leftMoneyIcon.transform.Find("coin_fly_right_in_game").gameObject;
                    m_right_Effect = m_rightMoneyIcon.transform.Find("coin_fly_left_in_game").gameObject;
                }
                else
                {
                    m_left_Effect = m_leftMoneyIcon.transform.Find("coin_fly_right_map").gameObject;
                    m_right_Effect = m_rightMoneyIcon.transform.Find("coin_fly_left_map").gameObject;
                }
            }
            // A trial car always wins. Otherwise the id written by GetBuffCar is kept when it
            // returns true, and the player's own StaticData.CarId is used when it returns false.
            int level;
            bool isBuffCar = BuffManager.Instance.GetBuffCar(out m_playerCarId, out level);
            if (StaticData.IsTrialCar)
            {
                m_playerCarId = CarConfigManager.Instance.GetStrId(StaticData.TrialCarID);
            }
            else if (!isBuffCar)
            {
                m_playerCarId = StaticData.CarId;
            }

            // The player's car is built at once; the opponent's car waits for a successful match
            // in CountDown.
            playerCarModel = CreateCarModal(m_left_car_pos, m_playerCarId);
            StartCountDown();
        }

        /// <summary>
        /// Only records the result. The reveal happens on a later CountDown tick, so a fast reply
        /// is still held until m_sucessCount is reached.
        /// </summary>
        private void InitOtherPlayer(bool isSuccess)
        {
            m_matchCallback = true;
            m_matchSuccess = isSuccess;
        } 

        /// <summary>
        /// Looks the id up by ItemId in the model list and returns null when nothing matches. The
        /// instance is parented without keeping world position, and the anchor's layer is copied
        /// onto its whole hierarchy.
        /// </summary>
        private GameObject CreateCarModal(Transform carPos,string carId)
        {
            var carModelData = m_carModelDataList.CarModels.Find((CarModel model) =>
            {
                return model.ItemId == carId;
            });


            GameObject model = null;
            if (carModelData != null)
            {
                model = Instantiate<GameObject>(carModelData.ModelPrefab, Vector3.zero, Quaternion.identity);
                Animation animation = model.GetComponent<Animation>();
                if (animation != null)
                {
                    animation.enabled = false;
                }
                model.transform.SetParent(carPos.transform, false);
                int orgLayer = carPos.gameObject.layer;
                CommonFunction.SetLayer(model.transform, orgLayer);
                CarConfigManager.Instance.AddCarEffect(carId, model, m_car_size_rate);
                // The prefab may have no Animation component, so the clip plays only when one
                // exists.
                if (animation != null)
                {
                    animation.Play("select_car");
                }
            }
            return model;
        }

        /// <summary>
        /// Also the retry path from both modals, so it resets the match flag, the right-hand
        /// avatar, the name and the question text every time. Random.Range with ints excludes the
        /// upper bound, so the delay is 3 to 7 and m_sucessCount falls between 23 and 27. The
        /// format "00:00" pads the int, for example 30 gives "00:30".
        /// </summary>
        private void StartCountDown()
        {
            m_matchCallback = false;
            ArenaManager.Instance.SendGetAI(InitOtherPlayer);
            SpriteHelper.SetPhoto(m_rightAvatar, "car_previews/ICON_QUESTION_1V1_MATCHING");
            if (m_rightName)
            {
                m_rightName.text = string.Empty;
            }
            if (m_quistion != null)
                m_quistion.gameObject.SetActive(false);
            m_countDown = DOWNCOUNT;
            m_randomCount = UnityEngine.Random.Range(3, 8);
            m_sucessCount = m_countDown - m_randomCount;

            if (m_time != null)
            {
                m_time.gameObject.SetActive(true);
                m_time.text = TextLocalization.Localize("arena_match_time") + " " + m_countDown.ToString("00:00");
            }
            m_loadingAnim = LoadingAnim();
            StartCoroutine(m_loadingAnim);
            // First tick after one second, then every second until StopCountDown cancels it.
            InvokeRepeating("CountDown", 1f, 1f);

        }

        /// <summary>
        /// CancelInvoke with no arguments cancels every pending Invoke on this behaviour, including
        /// ShowCarCamera if it has not run yet.
        /// </summary>
        private void StopCountDown()
        {
            StopCoroutine(m_loadingAnim);
            m_loadingEffect.SetActive(false);
            Animation animation = m_rightAvatar.GetComponent<Animation>();
            animation.Stop();
            CancelInvoke();
        }

        /// <summary>
        /// The branches are checked in order. Success needs a successful reply and at least
        /// m_randomCount elapsed ticks. For example, with a delay of 4 and a reply at 1.5 s, the
        /// reveal lands on the tick that reaches 26. A failed reply is shown once the count is 28
        /// or lower. With no reply at all, the timeout branch fires at 0.
        /// </summary>
        private void CountDown()
        {
            m_countDown--;
            m_time.text = TextLocalization.Localize("arena_match_time") + " " + m_countDown.ToString("00:00");
            if (m_countDown <= m_sucessCount && m_matchCallback && m_matchSuccess)
            {
                StopCountDown();
                // Only alpha is set back to 1; the avatar's RGB is kept.
                m_rightAvatar.color = new Color(m_rightAvatar.color.r, m_rightAvatar.color.g, m_rightAvatar.color.b, 1);
                m_time.text = TextLocalization.Localize("arena_match_success");
                StartCoroutine(MoneyAnim());
                var player = ArenaManager.Instance.GetCurrentAi();
                m_rightName.text = player.nickname;
                m_quistion.gameObject.SetActive(false);
                SpriteHelper.SetPhoto(m_rightAvatar, player.avatar);
                // Falls back to the player's own car when no AI model id is returned for the
                // current race, and the chosen id is stored on ArenaManager.
                string carId = ArenaManager.Instance.GetArenaAiModel(StaticData.Race.ItemId);
                if(string.IsNullOrEmpty(carId))
                {
                    carId = m_playerCarId;
                }
                enemyCarModel = CreateCarModal(m_right_car_pos, carId);
                m_right_car_circle.enabled = true;
                ArenaManager.Instance.CurrentAiCarId = carId;
            }
            else if (m_countDown <= 28 && m_matchCallback && !m_matchSuccess)
            {
                StopCountDown();
                ModalManager.AddModal(
                    TextLocalization.Localize("connect_error"),
                    TextLocalization.Localize("match_time_out_content"),
                    () => { StartCountDown(); },
                    () => { Close(); });
            }
            else if (m_countDown <= 0)
            {
                StopCountDown();
                m_time.gameObject.SetActive(false);
                ModalManager.AddModal(
                    TextLocalization.Localize("match_time_out"),
                    TextLocalization.Localize("match_time_out_content"),
                    () => { StartCountDown(); },
                    () => { Close(); });
            }
            
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so the map handling below still runs. If a
        /// world map exists, its objects are re-shown in place; otherwise the Map scene is loaded
        /// when a Game instance exists.
        /// </summary>
        private void Close()
        {
            Destroy(playerCarModel);
            Destroy(enemyCarModel);
            Destroy(gameObject);
            if(RRMap.Instance != null && RRMap.Instance.WorldMap != null)
            {
                RRMap.Instance.WorldMap.SetMapMainObjectsActive(true);
                RRMap.Instance.WorldMap.CheckCupLock();
            }
            else if(RRApplication.Instance.Game != null)
            {
                LoadingManager.LoadScene(EProjectScene.Map);
            }
        }

        /// <summary>
        /// Turning the effect off and then on restarts it even when it was already active. The
        /// avatar animation starts one frame later, and only when the Animation component exists.
        /// </summary>
        private IEnumerator LoadingAnim()
        {
            
            
            m_LoadingImg.gameObject.SetActive(true);
            

            // loading effect
            Animation animation = m_rightAvatar.GetComponent<Animation>();

            m_loadingEffect.SetActive(false);
            m_loadingEffect.SetActive(true);

            if (animation != null)
            {
                yield return null;
                animation.Play("color_a_change");
            }

        }

        /// <summary>
        /// Counts both stakes down into the doubled pot in steps of one tenth, rounded up, every
        /// 0.1 s. For example, 25 gives a step of 3: the sides show 25, 22, ... 1 while the total
        /// shows 0, 6, ... 48, and then they are forced to 0 and 50. A stake of 0 skips the loop.
        /// </summary>
        private IEnumerator MoneyAnim()
        {

            m_left_Effect.SetActive(false);
            m_right_Effect.SetActive(false);

            m_left_Effect.SetActive(true);
            m_right_Effect.SetActive(true);

            int orgCount = m_moneyCount;
            int addOffset = Mathf.CeilToInt(m_moneyCount / 10f);

            while (orgCount > 0)
            {
                yield return new WaitForSeconds(0.1f);
                m_leftMoneyCount.text = orgCount.ToString();
                m_rightMoneyCount.text = orgCount.ToString();
                m_totalMoneyCount.text = ((m_moneyCount - orgCount) * 2).ToString();
                DoctorAudio.Play("sfx_ui_trackcoinscaught");
                orgCount -= addOffset;
            }
            m_leftMoneyCount.text = "0";
            m_rightMoneyCount.text = "0";
            m_totalMoneyCount.text = (m_moneyCount * 2).ToString();
            DoctorAudio.Play("sfx_ui_trackcoinscaught");

            m_left_Effect.SetActive(false);
            m_right_Effect.SetActive(false);
            StartCoroutine(EnterGame());

        }
        /// <summary>
        /// Waits one second after the pot animation, calls ContuseStrength on CurrencyManager,
        /// plays the race sound, and loads the Game scene.
        /// </summary>
        IEnumerator EnterGame()
        {

            yield return new WaitForSeconds(1);
            CurrencyManager.Instance.ContuseStrength();
            RRAudio.PlayRaceOrTotalScoreSound();

            LoadingManager.LoadScene(EProjectScene.Game);
        }
    }
