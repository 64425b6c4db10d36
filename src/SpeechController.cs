/*
 * Shows speech-bubble lines, and sometimes plays voices, for race events. There are two modes,
 * chosen by StaticData.RaceType both in Initialize and in OnDestroy. Normal mode builds per-type
 * key lists from the player's car model id and removes each key once it is used. It gates every
 * request by the speech setting, a shown-message check, a minimum delay and a per-type chance.
 * Rally mode keeps per-car remaining counts and rates from RallySpeechManager, shows player-type
 * lines in the view and plays enemy-type lines as voice, throttling each enemy car by its own
 * last-speech time. Both modes subscribe to game and car events and run coroutines for periodic
 * random speeches.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

public class SpeechController : BaseController
{
    /// <summary>
    /// The side a bubble belongs on; GetSpeechSide returns Right for keys listed in
    /// m_rightSpeechKeys and Left for all others.
    /// </summary>
    public enum SpeechSide
    {
        Left,
        Right
    }

    /// <summary>
    /// Number of numbered keys built per type in normal mode; for example, NITRO_SPEECH_COUNT of 2
    /// gives keys ending in nitro1 and nitro2.
    /// </summary>
    public const int NITRO_SPEECH_COUNT = 2;
    public const int CRASH_SPEECH_COUNT = 3;
    public const int OVERTAKE_SPEECH_COUNT = 3;
    public const int RANDOM_SPEECH_COUNT = 5;

    /// <summary>
    /// In normal mode, a speech requested sooner than this many seconds after the last one shown is
    /// dropped.
    /// </summary>
    [Header("Intervals")]
    [SerializeField]
    private float m_minDelayBetweenSpeeches = 4f;
    [SerializeField]
    private float m_secondsBetweenRandomSpeeches = 10f;

    /// <summary>
    /// Each chance is compared against Random.value only after the other gates pass; 0.3 means
    /// about three in ten requests show a line.
    /// </summary>
    [Header("Speech Chances")]
    [SerializeField]
    [Range(0f, 1f)]
    private float m_nitroChance = 0.3f;
    [SerializeField]
    [Range(0f, 1f)]
    private float m_outOfNitroChance = 1f;
    [SerializeField]
    [Range(0f, 1f)]
    private float m_crashChance = 0.1f;
    [SerializeField]
    [Range(0f, 1f)]
    private float m_overtakeChance = 0.1f;
    [SerializeField]
    [Range(0f, 1f)]
    private float m_firstPlaceChance = 0.3f;
    [SerializeField]
    [Range(0f, 1f)]
    private float m_randomChance = 0.08f;

    /// <summary>
    /// Copied into m_rightSpeechHash during normal initialization for the side lookups.
    /// </summary>
    [SerializeField]
    List<string> m_rightSpeechKeys;

    private HashSet<string> m_rightSpeechHash;
    /// <summary>
    /// Created lazily by HasSaidSpeech; it holds every key that has been asked about.
    /// </summary>
    private HashSet<string> m_saidSpeeches;
    /// <summary>
    /// Per type, the normal-mode keys not yet used; GetSpeechKey removes each key it returns, so
    /// each line appears at most once per controller.
    /// </summary>
    private Dictionary<SpeechType, List<string>> m_availableSpeechKeys;
    /// <summary>
    /// Time of the last player speech; both modes compare against it in their delay checks.
    /// </summary>
    private float m_lastSpeechTime;
    /// <summary>
    /// Carries the nitro config from DoDisplayMessage to the delayed PlayNitroSpeechVoice; a later
    /// nitro request overwrites it.
    /// </summary>
    private GameSpeechConfig m_tempConfig;

    protected override string m_path
    {
        get
        {
            return "Speech";
        }
    }

    protected SpeechView m_view
    {
        get
        {
            return base.m_view as SpeechView;
        }
    }

    /// <summary>
    /// Rally defaults; Initialize_Rally overwrites all three with values from HSwitchManager.
    /// </summary>
    float m_rally_speeches_span = 4; 
    float m_rally_speeches_enemy_span = 4;
    float m_rally_randomSpeeches_span = 10;

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    public void Initialize()
    {
        // Both paths read the game's player car and subscribe to its events, so the game and
        // player car must already exist when this is called.
        if (StaticData.RaceType == RaceType.Rally)
        {
            Initialize_Rally();
        }
        else
        {
            Initialize_Nomal();
        }
    }

    private void Initialize_Nomal()
    {
        m_rightSpeechHash = new HashSet<string>(m_rightSpeechKeys);
        m_availableSpeechKeys = new Dictionary<SpeechType, List<string>>();
        // Every SpeechType gets an empty list first. Types not filled below can then be indexed
        // without a KeyNotFoundException and count as having no speeches left.
        System.Array speechTypeValues = System.Enum.GetValues(typeof(SpeechType));

        foreach (SpeechType speechType in speechTypeValues)
        {
            m_availableSpeechKeys[speechType] = new List<string>();
        }

        //Game Events
        RRApplication.Instance.Game.OnOvertake += HandleOnOvertake;
        RRApplication.Instance.Game.onPlayerChangePosition += HandlePlayerPositionChange;
        RRApplication.Instance.Game.PlayerCar.OnNitro += this.HandleOnNitro;
        RRApplication.Instance.Game.PlayerCar.OnNitroFail += this.HandleOnOutOfNitro;
        RRApplication.Instance.Game.PlayerCar.OnCarCollision += this.HandleCrash;

        //Initialize speeches keys - Nitro
        this.InitializeKeyList(m_availableSpeechKeys[SpeechType.nitro], SpeechType.nitro, NITRO_SPEECH_COUNT);

        //Initialize speeches keys - Crash
        this.InitializeKeyList(m_availableSpeechKeys[SpeechType.crash], SpeechType.crash, CRASH_SPEECH_COUNT);

        //Initialize speeches keys - Overtake
        this.InitializeKeyList(m_availableSpeechKeys[SpeechType.overtake], SpeechType.overtake, OVERTAKE_SPEECH_COUNT);

        //Initialize speeches keys - Random
        this.InitializeKeyList(m_availableSpeechKeys[SpeechType.random], SpeechType.random, RANDOM_SPEECH_COUNT);

        //Initialize speeches keys - Out of Nitros
        this.InitializeKeyList(m_availableSpeechKeys[SpeechType.out_of_nitros], SpeechType.out_of_nitros, 1);

        //Initialize speeches keys - first place
        this.InitializeKeyList(m_availableSpeechKeys[SpeechType.first_place], SpeechType.first_place, 1);

        // The random loop starts only after every key list is filled. Out-of-nitro and first-place
        // get a single unnumbered key each.
        StartCoroutine(StartRandomSpeech());
    }
    /// <summary>
    /// Per rally type, the remaining counts: one entry for the player car for player types, or one
    /// per car position for enemy types.
    /// </summary>
    Dictionary<RallySpeechType, List<CarLeftCount>> m_RallySpeech_LeftCounts;
    /// <summary>
    /// Per rally type, the chance taken from config.
    /// </summary>
    Dictionary<RallySpeechType, float> m_RallySpeech_Rates;
    void Initialize_Rally()
    {
        m_rally_speeches_span = HSwitchManager.GetOrDefault("rally_speeches_span", 4);
        m_rally_speeches_enemy_span = HSwitchManager.GetOrDefault("rally_speeches_span", 10);
        m_rally_randomSpeeches_span = HSwitchManager.GetOrDefault("rally_randomSpeeches_span", 10);
        m_RallySpeech_LeftCounts = new Dictionary<RallySpeechType, List<CarLeftCount>>();
        m_RallySpeech_Rates = new Dictionary<RallySpeechType, float>();
        m_OthersLastSpeechTimes = new Dictionary<BaseCar, float>();
        RallyInitializeKey(RallySpeechType.random);
        RallyInitializeKey(RallySpeechType.nitro);
        RallyInitializeKey(RallySpeechType.out_of_nitros);
        RallyInitializeKey(RallySpeechType.crash);
        RallyInitializeKey(RallySpeechType.overtake);
        RallyInitializeKey(RallySpeechType.overtake_by_other);
        RallyInitializeKey(RallySpeechType.first_place);
        RallyInitializeKey(RallySpeechType.overlap);
        RallyInitializeKey(RallySpeechType.overlap_by_other);
        RallyInitializeKey(RallySpeechType.low_fuel);
        RallyInitializeKey(RallySpeechType.back_crash);
        RallyInitializeKey(RallySpeechType.collect_all_coin);
        RallyInitializeKey(RallySpeechType.enemy_random);
        RallyInitializeKey(RallySpeechType.enemy_nitro);
        RallyInitializeKey(RallySpeechType.enemy_crash);
        RallyInitializeKey(RallySpeechType.enemy_overtake);
        RallyInitializeKey(RallySpeechType.enemy_overtake_by_other);
        RallyInitializeKey(RallySpeechType.enemy_first_place);
        RallyInitializeKey(RallySpeechType.enemy_overlap);
        RallyInitializeKey(RallySpeechType.enemy_overlap_by_other);
        RallyInitializeKey(RallySpeechType.enemy_back_crash);
        GameManager t_game = RRApplication.Instance.Game;
        // Stamps the current time for each car except the one at the player's RacePosition, so
        // each enemy waits a full enemy span before its first line.
        for (int i = 0; i < t_game.CarCount; i++)
        {
            if (i == t_game.PlayerCar.RacePosition)
            {
                continue;
            }

            m_OthersLastSpeechTimes.Add(t_game.GetCarAtPosition(i), TimeManager.time);
        }

        //GameEvents
        t_game.PlayerCar.OnNitro += RallyHandleOnNitro;
        t_game.PlayerCar.OnNitroFail += RallyHandleOnOutOfNitro;
        t_game.PlayerCar.OnCarCollision += RallyHandleCrash;
        t_game.onPlayerChangePosition += RallyHandlePlayerPositionChange;
        t_game.OnOvertake += RallyHandleOnOvertake;
        t_game.OnOvertakeByOther += RallyHandleOnOvertakeByOther;
        t_game.PlayerCar.OnCarBackCollision += RallyHandleOnCarBackCollision;
        t_game.PlayerCar.OnCarFrontCollision += RallyHandleOnCarFrontCollision;
        t_game.PlayerCar.FuelTank.OnFuelLow += RallyHandleOnFuelLow;
        t_game.OnAllCoinCollect += RallyHandleOnAllCoinCollect;
        t_game.PlayerCar.OnOverLap += RallyHandleOnOverLap;
        t_game.PlayerCar.OnOverLapByOther += RallyHandleOnOverLapByOther;
        t_game.OnEnemyNitro += RallyHandleOnEnemyNitro;
        t_game.OnEnemyFirstPlace += RallyHandleOnEnemyFirstPlace;

        // One loop handles the player's random speeches and the other the enemies' random
        // speeches.
        StartCoroutine(RallyStartRandomSpeech());
        StartCoroutine(RallyStartEnmeyRandomSpeech());
    }

    private void RallyInitializeKey(RallySpeechType type)
    {
        RallySpeechTypeConfig t_typeCfg = RallySpeechManager.Instance.GetRallySpeechTypeConfig(type);
        GameManager t_game = RRApplication.Instance.Game;
        List<CarLeftCount> t_list = new List<CarLeftCount>();
        int t_count = t_typeCfg == null ? 0 : t_typeCfg.Count;
        // Player types track only the player car; enemy types get an entry for every car position,
        // including the player's.
        if (CheckIsPlayerType(type))
        {
            t_list.Add(new CarLeftCount() { car = t_game.PlayerCar, LeftCount = t_count });
        }
        else
        {
            for (int i = 0; i < t_game.CarCount; i++)
            {
                t_list.Add(new CarLeftCount() { car = t_game.GetCarAtPosition(i), LeftCount = t_count });
            }
        }

        // A type with no config gets count 0 and rate 0, so RallyHasSpeechesLeft keeps it from
        // showing.
        if (t_typeCfg == null)
        {
            m_RallySpeech_LeftCounts.Add(type, t_list);
            m_RallySpeech_Rates.Add(type, 0);
        }
        else
        {
            m_RallySpeech_LeftCounts.Add(type, t_list);
            m_RallySpeech_Rates.Add(type, t_typeCfg.Rate);
        }
    }

    /// <summary>
    /// Gets a random speech side.
    /// </summary>
    /// <returns>The ramdon.</returns>
    public SpeechSide GetRamdon()
    {
        // Returns Right when Random.value is above 0.5 and Left otherwise, giving roughly even
        // odds.
        if (Random.value > 0.5f)
        {
            return SpeechSide.Right;
        }

        return SpeechSide.Left;
    }

    public SpeechSide GetSpeechSide(string p_key)
    {
        return m_rightSpeechHash.Contains(p_key) ? SpeechSide.Right : SpeechSide.Left;
    }

    #region GameEvents
    private void HandlePlayerPositionChange(int p_position)
    {
        // Only a change to position 1 triggers a first-place line.
        if (p_position == 1)
        {
            DisplayMessage(SpeechType.first_place);
        }
    }

    private void HandleCrash()
    {
        DisplayMessage(SpeechType.crash);
    }

    private IEnumerator StartRandomSpeech()
    {
        // Loops until the coroutine is stopped. Each period it requests a random line, but only
        // while the player car is accelerating.
        while (true)
        {
            yield return new WaitForSeconds(m_secondsBetweenRandomSpeeches);

            if ((RRApplication.Instance != null) && (RRApplication.Instance.Game.PlayerCar.IsAccelerating))
            {
                DisplayMessage(SpeechType.random);
            }
        }
    }

    private void HandleOnOvertake(BaseCar other)
    {
        DisplayMessage(SpeechType.overtake);
    }

    private void HandleOnNitro(int p_numbersLeft)
    {
        DisplayMessage(SpeechType.nitro);
    }

    private void HandleOnOutOfNitro()
    {
        DisplayMessage(SpeechType.out_of_nitros);
    }
    #endregion

    /// <summary>
    /// Displays a speech key.
    /// </summary>
    /// <param name="p_key">Key.</param>
    public void DisplayMessage(string p_key)
    {
        // Localizes the key and shows it through the view's rally display, skipping all the gates
        // the enum overloads apply.
        string t_message = TextLocalization.Localize(p_key);
        m_view.RallyDisplayMessage(t_message);
    }

    /// <summary>
    /// Displays the message.
    /// </summary>
    /// <param name="p_speechType">P speech type.</param>
    private void DisplayMessage(SpeechType p_speechType)
    {
        // Gate order: speech setting off or results already shown, then a message still on screen,
        // then the minimum delay, and only then the remaining-key and chance checks.
        if (!UserProfilePersistence.Instance.UserProfile.SpeechOn || RRApplication.Instance.Game.HasResultShown)
        {
            return;
        }

        if (m_view.IsShowingMessage)
        {
            return;
        }

        if (TimeManager.time - m_lastSpeechTime < m_minDelayBetweenSpeeches)
        {
            return;
        }

        // HasSpeechesLeft runs first, so an exhausted type never draws a random value.
        if (HasSpeechesLeft(p_speechType) && Random.value <= GetSpeechChance(p_speechType))
        {
            DoDisplayMessage(p_speechType);
        }
    }

    void DoDisplayMessage(SpeechType p_speechType)
    {
        // The timestamp is set before either branch, so a call that later returns for playing
        // audio or finds no config still restarts the minimum delay.
        m_lastSpeechTime = TimeManager.time;
        string t_key;

        // A switch value of 1, the default, uses the built key lists. Any other value picks a
        // config from GameSpeechManager by type and sex and may play its voice.
        if (HSwitchManager.GetOrDefault("switch_game_speech", 1) == 1)
        {
            t_key = GetSpeechKey(p_speechType);
            m_view.DisplayMessage(t_key);
        }
        else
        {
            if (AudioManager.Instance.IsGameSourcePlaying() || AudioManager.Instance.IsTutorialSoucePlaying())
            {
                return;
            }
            // A sex value of 0 is looked up as 1.
            int t_sex = HAccountManager.Instance.Sex;
            if (t_sex == 0)
            {
                t_sex = 1;
            }

            GameSpeechConfig t_config = GameSpeechManager.Instance.GetRamdonConfig(p_speechType, t_sex);
            if (t_config != null)
            {
                t_key = t_config.SpeechWord;
                m_view.DisplayMessage(t_key);

                // Voices are skipped in races whose item id contains "tutorial".
                if (!StaticData.Race.ItemId.Contains("tutorial"))
                {
                    if (p_speechType == SpeechType.nitro)
                    {
                        m_tempConfig = t_config;
                        // The nitro voice plays half a second later through Invoke, which finds
                        // the method by this exact name string.
                        base.Invoke("PlayNitroSpeechVoice", 0.50f);
                    }
                    else if (HSwitchManager.GetOrDefault("switch_game_speech", 1) != 1)
                    {
                        GameSpeechManager.Instance.PlayVoice(t_config);
                    }
                }
            }
        }
    }

    void PlayNitroSpeechVoice()
    {
        GameSpeechManager.Instance.PlayVoice(m_tempConfig);
    }

    /// <summary>
    /// Types without a case log a message and return 0.
    /// </summary>
    private float GetSpeechChance(SpeechType p_speechType)
    {
        switch (p_speechType)
        {
            case SpeechType.random:
                return m_randomChance;
            case SpeechType.nitro:
                return m_nitroChance;
            case SpeechType.out_of_nitros:
                return m_outOfNitroChance;
            case SpeechType.crash:
                return m_crashChance;
            case SpeechType.overtake:
                return m_overtakeChance;
            case SpeechType.first_place:
                return m_firstPlaceChance;
            default:
                HDebug.Log("[SpeechController] Speech chance not set for " + p_speechType);
                return 0f;
        }
    }

    /// <summary>
    /// Picks a random index in [0, Count) and removes that key; with three keys left, index 2
    /// returns the third and leaves two. Callers must check HasSpeechesLeft first, because an empty
    /// list has no valid index.
    /// </summary>
    private string GetSpeechKey(SpeechType p_speechType)
    {
        List<string> t_availableKeys = m_availableSpeechKeys[p_speechType];
        int t_randomIndex = Random.Range(0, t_availableKeys.Count);
        string t_key = t_availableKeys[t_randomIndex];
        t_availableKeys.RemoveAt(t_randomIndex);
        return t_key;
    }

    private bool HasSpeechesLeft(SpeechType p_speechType)
    {
        return m_availableSpeechKeys[p_speechType].Count > 0;
    }

    private void InitializeKeyList(List<string> m_keyList, SpeechType p_speechType, int p_valueCount)
    {
        // Keys embed the player's car model id, so the lines differ per car model.
        string t_carId = RRApplication.Instance.Game.PlayerCar.PlayerView.CarModelId;

        for (int i = 1; i <= p_valueCount; i++)
        {
            m_keyList.Add(BuildSpeechString(p_speechType, t_carId, i));
        }
    }

    /// <summary>
    /// For example, crash with car id c and index 2 gives speech_c_crash2, while out_of_nitros
    /// ignores the index and gives speech_c_out_of_nitros.
    /// </summary>
    private string BuildSpeechString(SpeechType p_speechType, string p_carId, int p_speechIndex)
    {
        string t_speechNumber = null;

        switch (p_speechType)
        {
            case SpeechType.out_of_nitros:
            case SpeechType.first_place:
                t_speechNumber = p_speechType.ToString();
                break;
            default:
                t_speechNumber = string.Format("{0}{1}", p_speechType.ToString(), p_speechIndex);
                break;
        }

        return string.Format("speech_{0}_{1}", p_carId, t_speechNumber);
    }

    /// <summary>
    /// Unsubscribes the handler set that Initialize chose, using the same race-type test.
    /// </summary>
    private void OnDestroy()
    {
        if (StaticData.RaceType == RaceType.Rally)
        {
            OnDestroy_Rally();
        }
        else
        {
            OnDestroy_Nomarl();
        }
    }

    private void OnDestroy_Nomarl()
    {
        // Returns early when the application, the game or the player car is gone, since there is
        // then nothing to unsubscribe from.
        if (RRApplication.Instance == null)
        {
            return;
        }

        if (RRApplication.Instance.Game == null)
        {
            return;
        }

        RRApplication.Instance.Game.OnOvertake -= HandleOnOvertake;
        RRApplication.Instance.Game.onPlayerChangePosition -= HandlePlayerPositionChange;

        if (RRApplication.Instance.Game.PlayerCar == null)
        {
            return;
        }

        RRApplication.Instance.Game.PlayerCar.OnNitro -= this.HandleOnNitro;
        RRApplication.Instance.Game.PlayerCar.OnCarCollision -= this.HandleCrash;
    }

    private void OnDestroy_Rally()
    {
        if (RRApplication.Instance == null)
        {
            return;
        }

        if (RRApplication.Instance.Game == null)
        {
            return;
        }
        
        GameManager t_game = RRApplication.Instance.Game;
        t_game.onPlayerChangePosition -= this.RallyHandlePlayerPositionChange;
        t_game.OnOvertake -= this.RallyHandleOnOvertake;
        t_game.OnOvertakeByOther -= this.RallyHandleOnOvertakeByOther;
        t_game.OnAllCoinCollect -= this.RallyHandleOnAllCoinCollect;
        t_game.OnEnemyNitro -= this.RallyHandleOnEnemyNitro;
        t_game.OnEnemyFirstPlace -= this.RallyHandleOnEnemyFirstPlace;

        if (RRApplication.Instance.Game.PlayerCar == null)
        {
            return;
        }

        t_game.PlayerCar.OnNitro -= this.RallyHandleOnNitro;
        t_game.PlayerCar.OnNitroFail -= this.RallyHandleOnOutOfNitro;
        t_game.PlayerCar.OnCarCollision -= this.RallyHandleCrash;
        t_game.PlayerCar.OnCarBackCollision -= this.RallyHandleOnCarBackCollision;
        t_game.PlayerCar.OnCarFrontCollision -= this.RallyHandleOnCarFrontCollision;
        t_game.PlayerCar.FuelTank.OnFuelLow -= this.RallyHandleOnFuelLow;
        t_game.PlayerCar.OnOverLap -= this.RallyHandleOnOverLap;
        t_game.PlayerCar.OnOverLapByOther -= this.RallyHandleOnOverLapByOther;
    }

    private void RallyHandlePlayerPositionChange(int p_position)
    {
        if (p_position == 1)
        {
            RallyDisplayMessage(RallySpeechType.first_place, null);
        }
    }

    /// <summary>
    /// Mutable remaining-speech count for one car under one rally type.
    /// </summary>
    class CarLeftCount
    {
        public BaseCar car;
        public int LeftCount;
    }

    /// <summary>
    /// Player-side types return true and enemy_ types return false; any type not listed falls back
    /// to true.
    /// </summary>
    bool CheckIsPlayerType(RallySpeechType p_speechType)
    {
        switch (p_speechType)
        {
            case RallySpeechType.random:
            case RallySpeechType.nitro:
            case RallySpeechType.out_of_nitros:
            case RallySpeechType.crash:
            case RallySpeechType.overtake:
            case RallySpeechType.overtake_by_other:
            case RallySpeechType.first_place:
            case RallySpeechType.overlap:
            case RallySpeechType.overlap_by_other:
            case RallySpeechType.low_fuel:
            case RallySpeechType.back_crash:
            case RallySpeechType.collect_all_coin:
                return true;
            case RallySpeechType.enemy_random:
            case RallySpeechType.enemy_nitro:
            case RallySpeechType.enemy_crash:
            case RallySpeechType.enemy_overtake:
            case RallySpeechType.enemy_overtake_by_other:
            case RallySpeechType.enemy_first_place:
            case RallySpeechType.enemy_overlap:
            case RallySpeechType.enemy_overlap_by_other:
            case RallySpeechType.enemy_back_crash:
                return false;
        }
        return true;
    }

    private void RallyDoDisplayMessage(RallySpeechType p_speechType, BaseCar other)
    {
        if (CheckIsPlayerType(p_speechType))
        {
            // Requests a word with variant 1 or 2, because Random.Range on ints excludes its upper
            // bound.
            string t_word = RallySpeechManager.Instance.GetRamdonWord(p_speechType, Random.Range(1, 3));
            if (!string.IsNullOrEmpty(t_word))
            {
                m_view.RallyDisplayMessage(t_word);
                // The delay timestamp moves only when a word was shown, but the remaining count
                // drops either way.
                m_lastSpeechTime = TimeManager.time;
            }
            m_RallySpeech_LeftCounts[p_speechType].Find(t => t.car == RRApplication.Instance.Game.PlayerCar).LeftCount--;
        }
        else
        {
            // Enemy lines stamp that car's own time and are played as voice rather than shown in
            // the view.
            m_OthersLastSpeechTimes[other] = TimeManager.time;
            RallySpeechManager.Instance.PlayVoice(p_speechType, other, Random.Range(1, 3));
            m_RallySpeech_LeftCounts[p_speechType].Find(t => t.car == other).LeftCount--;
        }
    }

    private float RallyGetSpeechChance(RallySpeechType p_speechType)
    {
        return m_RallySpeech_Rates[p_speechType];
    }

    private bool RallyHasSpeechesLeft(RallySpeechType p_speechType, BaseCar other)
    {
        if (CheckIsPlayerType(p_speechType))
        {
            return m_RallySpeech_LeftCounts[p_speechType].Find(t => t.car == RRApplication.Instance.Game.PlayerCar).LeftCount > 0;
        }
        else
        {
            return m_RallySpeech_LeftCounts[p_speechType].Find(t => t.car == other).LeftCount > 0;
        }
    }

    private void RallyHandleCrash()
    {
        RallyDisplayMessage(RallySpeechType.crash, null);
    }

    private IEnumerator RallyStartRandomSpeech()
    {
        while (true)
        {
            yield return new WaitForSeconds(m_rally_randomSpeeches_span);

            if ((RRApplication.Instance != null) && (RRApplication.Instance.Game.PlayerCar.IsAccelerating))
            {
                RallyDisplayMessage(RallySpeechType.random, null);
            }
        }
    }

    private IEnumerator RallyStartEnmeyRandomSpeech()
    {
        GameManager t_game = RRApplication.Instance.Game;
        while (true)
        {
            // Spreads the random span across the other cars; with 10 seconds and 4 cars, an
            // attempt runs every 10/3 ≈ 3.33 seconds.
            yield return new WaitForSeconds(m_rally_randomSpeeches_span / (t_game.CarCount - 1));

            if ((RRApplication.Instance != null) && (RRApplication.Instance.Game.PlayerCar.IsAccelerating))
            {
                // Draws from every position, the player's included; only an EnemyCar result goes
                // on to request a line.
                BaseCar t_other = t_game.GetCarAtPosition(Random.Range(0, t_game.CarCount));
                if (t_other is EnemyCar)
                {
                    RallyDisplayMessage(RallySpeechType.enemy_random, t_other);
                }
            }
        }
    }
    #region GameEvents
    /// <summary>
    /// One overtake makes two requests, the player's line and the overtaken car's enemy line, and
    /// each passes its own gates.
    /// </summary>
    private void RallyHandleOnOvertake(BaseCar other)
    {
        RallyDisplayMessage(RallySpeechType.overtake, null);
        RallyDisplayMessage(RallySpeechType.enemy_overtake_by_other, other);
    }

    private void RallyHandleOnOvertakeByOther(BaseCar other)
    {
        RallyDisplayMessage(RallySpeechType.overtake_by_other, null);
        RallyDisplayMessage(RallySpeechType.enemy_overtake, other);
    }

    private void RallyHandleOnNitro(int p_numbersLeft)
    {
        RallyDisplayMessage(RallySpeechType.nitro, null);
    }

    private void RallyHandleOnOutOfNitro()
    {
        RallyDisplayMessage(RallySpeechType.out_of_nitros, null);
    }

    private void RallyHandleOnCarBackCollision()
    {
        RallyDisplayMessage(RallySpeechType.back_crash, null);
    }
    private void RallyHandleOnCarFrontCollision()
    {
        // At position 0 there is no car ahead; otherwise the car one position ahead is passed as
        // the one hit.
        if(RRApplication.Instance.Game.PlayerCar.RacePosition == 0)
        {
            return;
        }
        BaseCar other = RRApplication.Instance.Game.GetCarAtPosition( RRApplication.Instance.Game.PlayerCar.RacePosition - 1);
        RallyDisplayMessage(RallySpeechType.enemy_back_crash, other);
    }

    private void RallyHandleOnFuelLow()
    {
        RallyDisplayMessage(RallySpeechType.low_fuel, null);
    }

    private void RallyHandleOnAllCoinCollect()
    {
        RallyDisplayMessage(RallySpeechType.collect_all_coin, null);
    }

    private void RallyHandleOnOverLap(BaseCar other)
    {
        RallyDisplayMessage(RallySpeechType.enemy_overlap_by_other, other);
        RallyDisplayMessage(RallySpeechType.overlap, other);
    }

    private void RallyHandleOnOverLapByOther(BaseCar other)
    {
        RallyDisplayMessage(RallySpeechType.enemy_overlap, other);
        RallyDisplayMessage(RallySpeechType.overlap_by_other, other);
    }

    private void RallyHandleOnEnemyNitro(BaseCar other)
    {
        RallyDisplayMessage(RallySpeechType.enemy_nitro, other);
    }

    private void RallyHandleOnEnemyFirstPlace(BaseCar other)
    {
        RallyDisplayMessage(RallySpeechType.enemy_first_place, other);
    }
    #endregion

    Dictionary<BaseCar, float> m_OthersLastSpeechTimes;
    /// <summary>
    /// Every request stops once the game has finished or results are shown. Player types then need
    /// a free view and m_rally_speeches_span seconds since the last player speech. Enemy types need
    /// no rally audio playing and the enemy span since that car's last line; with a span of 10, an
    /// enemy that spoke at 20 s is blocked until 30 s.
    /// </summary>
    private void RallyDisplayMessage(RallySpeechType p_speechType, BaseCar car)
    {
        if (RRApplication.Instance.Game.HasGameFinished)
        {
            return;
        }
        if(RRApplication.Instance.Game.HasResultShown)
        {
            return;
        }
        if (CheckIsPlayerType(p_speechType))
        {
            if (m_view.IsShowingMessage)
            {
                return;
            }
            if (TimeManager.time - m_lastSpeechTime < m_rally_speeches_span)
            {
                return;
            }
        }
        else
        {
            if (AudioManager.Instance.IsRallySourcePlaying())
            {
                return;
            }
            if (TimeManager.time - m_OthersLastSpeechTimes[car] < m_rally_speeches_enemy_span)
            {
                return;
            }
        }

        if (RallyHasSpeechesLeft(p_speechType, car) && Random.value <= RallyGetSpeechChance(p_speechType))
        {
            RallyDoDisplayMessage(p_speechType, car);
        }
    }

    /// <summary>
    /// Returns false the first time a key is asked about and records it; every later call with the
    /// same key returns true.
    /// </summary>
    public bool HasSaidSpeech(string p_key)
    {
        if(m_saidSpeeches == null)
        {
            m_saidSpeeches = new HashSet<string>();
        }

        if(!m_saidSpeeches.Contains(p_key))
        {
            m_saidSpeeches.Add(p_key);
            return false;
        }

        return true;
    }

}
