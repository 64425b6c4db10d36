/*
 * Drives the player's car on top of the shared car base class, run once per frame by Update and
 * LateUpdate. Update smooths steering input, adds the outward push of curves, drains fuel, then
 * sets drift state and shake animations before handing over to the base. Collision handlers change
 * fuel, speed, lateral offset, animations and Endless scores, and raise the public Action events
 * that outside listeners hook into. Nitro and fuel stock is set up in SetCarModel and
 * SetNitroData, where buffs and inventory items are mixed under configured caps, and DoNitro later
 * spends it or buys more. Dirt timing, the PVP status sync and HUD updates also run from here.
 */
using Branevia.DoctorAudio;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class PlayerCar : BaseCar
{
    /// <summary>
    /// Base curve push for this race, set in OnActivation from the race data's curve factor times
    /// the configured base force; GetCurrentCurveForce then scales it by speed and weather.
    /// </summary>
    private float m_curveForce;
    /// <summary>
    /// Raw horizontal axis from the last HandleInputs call, before smoothing. It is reset to 0
    /// while control is lost and is read by the drift checks in Update and HandleCurveForce.
    /// </summary>
    private float m_lastPlayerInput;
    /// <summary>
    /// Steering push the raw axis would give this frame (axis × turning strength × deltaTime).
    /// HandleCurveForce compares it with the curve push to find hard-turn drifts.
    /// </summary>
    private float m_maxInputForce;
    private bool m_lastDriftState;
    /// <summary>
    /// Set while speed is at or above 300 KPH so the weak shake animation starts and stops only
    /// when that line is crossed.
    /// </summary>
    private bool m_hasHighSpeed;
    /// <summary>
    /// True while the last tire event reported dirt. CheckStrongShakeAnimation uses it to restart
    /// the strong shake once speed climbs back to 25 KPH.
    /// </summary>
    private bool m_isOnDirt;
    /// <summary>
    /// Curve push applied in the last HandleCurveForce call, or 0 when it returned early or the
    /// curve was under tolerance. GetCurrentCurveLateralForce returns it.
    /// </summary>
    private float m_lastCurveLateralForce;
    private CarFuelTank m_fuelTank;
    private int m_carCollisionCount;
    /// <summary>
    /// Track progress (CurrentTravelled) recorded at each counted car or prop-car hit in
    /// TreatCollision, in the order the hits happened.
    /// </summary>
    private List<float> m_carCollisionPosList = new List<float>();
    /// <summary>
    /// m_inputCache and m_deltaTimeCache are parallel lists that ProcessAxisInput adds to and trims
    /// together. Entry i of each belongs to the same frame, so they must always have equal length.
    /// </summary>
    private List<float> m_inputCache = new List<float>();
    private List<float> m_deltaTimeCache = new List<float>();
    private List<AudioClip> m_motorSounds;
    private float m_minMotorPitch;
    private float m_maxMotorPitch;
    private RPMHelper m_rpmHelper;
    public GearBox GearBox;
    /// <summary>
    /// Tolerance for treating two cars' progress difference as one whole unit apart in
    /// VerifyTrackPosition.
    /// </summary>
    private const float TAKEOFF_OFFSET = 0.001f;
    /// <summary>
    /// IsAtDirt is true only while both tires report dirt. AtDirtTime is how long that has lasted,
    /// updated in LateUpdate and reset to 0 when either tire leaves dirt.
    /// </summary>
    public bool IsAtDirt;
    public float AtDirtTime;
    private float DirtStartTime;
    /// <summary>
    /// Marks that the warning blink has started during the current dirt stay, so PlayBlink runs
    /// once rather than every frame.
    /// </summary>
    private bool blinked;
    public Action OnCarCollision;
    public Action OnCoinCollect;
    public Action OnFuelCollect;
    public Action OnNitroCollect;
    public Action OnGiftCollect;
    public Action<float> onCollision;
    public Action OnSuperNitroFinish;
    public Action OnSuperNitro;
    public Action OnModifyMaxSpeed;
    public Action OnFinishModifyMaxSpeed;
    public Action OnInvincible;
    public Action OnFinishInvincible;
    public Action<RaceScore.Type> OnScoreCoinCollect;
    public Action OnBoxCollect;
    /// <summary>
    /// Seconds between PVP status messages sent from LateUpdate; m_pvpFrameInterval collects frame
    /// time toward it.
    /// </summary>
    private const float PVP_FRAME_INTERVAL = 0.03f;
    private float m_pvpFrameInterval;
    public Action OnCarBackCollision;
    public Action OnCarFrontCollision;
    public Action<BaseCar> OnOverLap;
    public Action<BaseCar> OnOverLapByOther;
    public Action OnNitroBuy;
    public PlayerCar(CurvePosition p_evaluator) : base(p_evaluator)
    {
        m_rpmHelper = new RPMHelper(this);
    }
    private int _usedNitroCount;
    public int UsedNitroCount { get { return _usedNitroCount; } }

    private int m_hitPropCount;
    public int HitPropCount { get { return m_hitPropCount; } }
    private List<int> m_hitPropIndexList = new List<int>();
    public List<int> HitPropIndexList { get { return m_hitPropIndexList; } }

    public int TakeItemNitro;
    public bool HasRelive;

    public float NormalizedRPM { get { return GearBox.NormalizedRPM; } }

    public AudioMixerGroup EngineAudioMixerGroup { get; private set; }

    public float LastCurvature { get; set; }

    public List<AudioClip> MotorSounds { get { return m_motorSounds; } }

    public float MinMotorPitch { get { return m_minMotorPitch; } }

    public float MaxMotorPitch { get { return m_maxMotorPitch; } }
    public PlayerCarTrackView PlayerView { get { return View as PlayerCarTrackView; } }

    public CarFuelTank FuelTank { get { return m_fuelTank; } }

    public int CarCollisionCount { get { return m_carCollisionCount; } }

    public List<float> CarCollisionPosList { get { return m_carCollisionPosList; } }

    public override bool IsPlayer { get { return true; } }

    /// <summary>
    /// Uses the curve tolerance whenever HandleCurveForce last found a curve above tolerance
    /// (LastCurvature not 0), otherwise the straight tolerance.
    /// </summary>
    public override float DriftTimeTolerance { get { return LastCurvature != 0 ? DriftTimeCurveTolerance : DriftTimeStraightTolerance; } }

    /// <summary>
    /// Both steering-as-drift and drift state need the throttle held and speed above
    /// DriftSpeedTolerance, so letting off the throttle ends any drift.
    /// </summary>
    public bool IsAboveDriftSpeedTolerance { get { return m_engine.IsAccelerating && m_engine.CurrentSpeedKPH > DriftSpeedTolerance; } }

    /// <summary>
    /// Adds the track's player offset to the raw travelled percentage. The PVP sync and the
    /// collision position list report this adjusted value.
    /// </summary>
    public override float CurrentTravelled { get { return m_curvePosition.TravelledPercentage + RRApplication.Instance.Track.TrackPlayerOffset; } }


    /// <summary>
    /// Sets up per-race data on activation: HUD nitro count, slope data, drift friction, braking
    /// and steering factors, and the curve force. It also subscribes RegainControl to the end of
    /// lateral impulses, and that call is what ends the lost-control state set by
    /// ApplyLateralImpact.
    /// </summary>
    protected override void OnActivation()
    {
        base.OnActivation();
        RRApplication.Instance.UI.HUD.SetNitroCount(PropertyManager.RemainingNitroUses);
        SetSlopeData(PropertyManager.SlopeData);
        m_engine.UpdateDriftingData(PropertyManager.DriftFrictionData);
        m_engine.SetLesserBrakingValues(PropertyManager.GetBrakingSpeedThreshold(), PropertyManager.GetLesserBrakingForce());
        m_curveForce = RRApplication.Instance.RaceDataManager.Data.CurveForceFactor * RRApplication.Instance.Configuration.BaseCurveForce;
        // Seeds the last vertical slope with the current one so the first comparison against it
        // starts from the present slope.
        m_lastVerticalCurvature = m_curvePosition.GetCurrentSlope();
        m_lateralController.OnImpulseFinish += RegainControl;
        m_engine.SteeringAccelFactor = PropertyManager.GetSteeringAccelFactor();
        m_engine.DriftingAccelFactor = PropertyManager.GetDriftingAccelFactor();
    }

    public override void SetBaseData(CarData p_data)
    {
        base.SetBaseData(p_data);
    }

    protected override void HandleLapChange(int p_newLap)
    {
        base.HandleLapChange(p_newLap);
    }

    /// <summary>
    /// Tracks tire surface changes. A single dirt tire is enough for the strong shake, but the dirt
    /// timer runs only while both tires are on dirt.
    /// </summary>
    protected override void OnTireChanged(bool p_insideCurb, bool p_insideDirt)
    {
        base.OnTireChanged(p_insideCurb, p_insideDirt);

        m_isOnDirt = p_insideDirt;

        if (p_insideDirt)
        {
            View.AnimController.Play(ECarAnimation.ShakeStrong);
        }
        else
        {
            View.AnimController.Stop(ECarAnimation.ShakeStrong);
        }

        if (View.TireListener.LeftTireNotifier.IsAtDirt && View.TireListener.RightTireNotifier.IsAtDirt)
        {
            // DirtStartTime is set only on entering dirt with both tires, so later tire events
            // during the same stay do not restart the timer that CalculateAtDirtTime reads.
            if (!IsAtDirt)
            {
                IsAtDirt = true;
                DirtStartTime = TimeManager.time;
            }
        }
        else
        {
            IsAtDirt = false;
            AtDirtTime = 0;

        }
    }

    /// <summary>
    /// Fires overlap events against non-player cars. Nothing is checked before the race starts or
    /// while RacePosition is 0.
    /// </summary>
    protected override void VerifyTrackPosition()
    {
        if (!RRApplication.Instance.Game.HasGameStarted || RacePosition == 0)
            return;

        base.VerifyTrackPosition();

        GameManager game = RRApplication.Instance.Game;

        for (int i = 0; i < game.CarCount; i++)
        {
            BaseCar other = game.GetCarAtPosition(i);
            if (other is PlayerCar)
                continue;

            // A difference of about one whole unit means the two cars are one lap apart at the
            // same spot. For example, 2.3005 against 1.3 gives 1.0005, which is within
            // TAKEOFF_OFFSET, so the pair is treated as lapping.
            float percentDiff = Evaluator.TravelledPercentage - other.Evaluator.TravelledPercentage;
            if (Mathf.Abs(percentDiff) - 1f < TAKEOFF_OFFSET && Mathf.Abs(percentDiff) - 1f > -TAKEOFF_OFFSET)
            {
                // The event fires only when speeds agree with the direction of the gap: the player
                // ahead and faster gives OnOverLap, the player behind and slower gives
                // OnOverLapByOther. Equal speeds fire nothing.
                if (percentDiff > 0 && CurrentSpeed > other.CurrentSpeed)
                    OnOverLap.SafeCall(other);
                else if (percentDiff < 0 && CurrentSpeed < other.CurrentSpeed)
                    OnOverLapByOther.SafeCall(other);
            }
        }
    }

    public void DisableColliders()
    {
        PlayerView.DisableColliders();
    }

    /// <summary>
    /// The strong shake stops below 25 KPH even on dirt and resumes on dirt once speed is back.
    /// OnTireChanged only starts or stops it when the surface changes.
    /// </summary>
    private void CheckStrongShakeAnimation()
    {
        if (CurrentSpeedKPH < 25f)
        {
            View.AnimController.Stop(ECarAnimation.ShakeStrong);
        }
        else if (m_isOnDirt && !View.AnimController.IsPlaying(ECarAnimation.ShakeStrong))
        {
            View.AnimController.Play(ECarAnimation.ShakeStrong);
        }
    }

    /// <summary>
    /// Per-frame logic. HandleInputs must run before HandleCurveForce, because the curve code
    /// compares against the input values stored this frame. base.Update runs last, after drift and
    /// engine flags are set.
    /// </summary>
    public override void Update()
    {
        if (IsActive)
        {
            HandleInputs();
            HandleCurveForce();
            m_fuelTank.UpdateFuel();
        }
        else
        {
            // While inactive, the engine accelerates only after the game has finished, so the car
            // keeps driving past the finish line.
            m_engine.IsAccelerating = RRApplication.Instance.Game.HasGameFinished;
            PlayerView.SetTurningDirection(0);
        }

        // The drift timer runs on raw input strength, while the engine's drift flag follows the
        // base IsDrifting result, both gated by speed and throttle.
        m_driftTimerRunning = IsAboveDriftSpeedTolerance && Mathf.Abs(m_lastPlayerInput) >= RRApplication.Instance.Configuration.TiltDriftingThreshold;
        m_engine.IsDrifting = IsAboveDriftSpeedTolerance && IsDrifting;

        // Animations change only when the drift state flips. Drift start picks left for negative
        // input and right otherwise, and also starts the medium shake, which is stopped again when
        // drifting ends.
        if (m_lastDriftState != IsDrifting)
        {
            m_lastDriftState = IsDrifting;
            if (m_lastDriftState)
            {
                ECarAnimation drift = m_lastPlayerInput < 0 ? ECarAnimation.DriftStartLeft : ECarAnimation.DriftStartRight;
                View.AnimController.OverridePlay(drift);
                View.AnimController.Play(ECarAnimation.ShakeMedium);
            }
            else
            {
                View.AnimController.Stop(ECarAnimation.ShakeMedium);
            }
        }

        GearBox.Update();

        if (!m_hasHighSpeed && m_engine.CurrentSpeedKPH >= 300f)
        {
            m_hasHighSpeed = true;
            View.AnimController.Play(ECarAnimation.ShakeWeak);
        }

        if (m_hasHighSpeed && m_engine.CurrentSpeedKPH < 300f)
        {
            m_hasHighSpeed = false;
            View.AnimController.Stop(ECarAnimation.ShakeWeak);
        }

        CheckStrongShakeAnimation();

        base.Update();
    }

    /// <summary>
    /// Sends the PVP status and updates dirt timing after the base late update, so the values sent
    /// are from the finished frame.
    /// </summary>
    public override void LateUpdate()
    {
        base.LateUpdate();

        if (StaticData.RaceType == RaceType.PVP)
        {
            m_pvpFrameInterval += Time.deltaTime;
            // The interval is subtracted rather than reset, so the remainder carries over. For
            // example, frames of 0.02 s reach 0.04 and send, leaving 0.01. At most one message
            // goes out per frame even if several intervals have built up.
            if (m_pvpFrameInterval >= PVP_FRAME_INTERVAL)
            {
                m_pvpFrameInterval -= PVP_FRAME_INTERVAL;
                HNetGameManager.Instance.ReqCarStatus(this.CurrentSpeed, this.CurrentTravelled, LateralOffset);
            }
        }

        CalculateAtDirtTime();
    }

    /// <summary>
    /// Enforces the dirt limit: after 2 s with both tires in dirt the car blinks once, and after 3
    /// s the blink stops and the position is reset. Leaving dirt stops the blink unless a hiding
    /// buff is active, and clears the timer.
    /// </summary>
    private void CalculateAtDirtTime()
    {
        if (IsAtDirt)
        {
            AtDirtTime = TimeManager.time - DirtStartTime;
            if (AtDirtTime > 3)
            {
                StopBlink();
                blinked = false;
                ResetPosition();
            }
            else if (AtDirtTime > 2 && !blinked)
            {
                blinked = true;
                PlayBlink(1);
            }
        }
        else
        {
            if (blinked && !HasHidingBuff)
            {
                StopBlink();
                blinked = false;
            }
            AtDirtTime = 0;
        }
    }
    /// <summary>
    /// Uses or buys a nitro. Nothing happens once the game has finished or while time is paused.
    /// With no uses left and no purchase yet this game, it tries to buy one pack. A purchase only
    /// adds stock and returns without firing nitro.
    /// </summary>
    public override void DoNitro()
    {
        if (RRApplication.Instance.Game.HasGameFinished)
        {
            return;
        }
        if (TimeManager.isPaused)
        {
            return;
        }
        if (m_propertyManager.RemainingNitroUses <= 0 && RRApplication.Instance.Game.BuyNitroTimes < 1)
        {
            CommodityConfig config = CommodityManager.Instance.GetCommodity(93010007);
            // The pack is bought only when the commodity exists and CheckCommodity accepts one
            // unit. Otherwise the code falls through to the normal path, which shows the nitro
            // smoke and fires OnNitroFail because no uses remain.
            if (config != null && CommodityManager.Instance.CheckCommodity(config, 1))
            {
                CommodityManager.Instance.BuyCommodity(config,false,false,null,1);
                ItemManager.Instance.ChangeItemCount(ItemManager.Instance.NitroItemId, config.Amount,true);
                // Bought nitro is counted as item nitro, so later uses take items from inventory
                // through the TakeItemNitro check below.
                TakeItemNitro += config.Amount;
                RRApplication.Instance.Game.PlayerCar.RegainNitro(config.Amount);
                DoctorAudio.Play("sfx_ui_getnitro");
                RRApplication.Instance.Game.BuyNitroTimes++;
                HSDKManager.DlogCustomEventFlow("race_nitro_buy_btn");
                OnNitroBuy.SafeCall();
                return;
            }
        }
        // A new nitro starts only when none is running and the race has started. Calls during an
        // active nitro do nothing.
        if (!IsNitroOn && RRApplication.Instance.Game.HasGameStarted)
        {
            if (m_propertyManager.RemainingNitroUses > 0)
            {
                IsNitroOn = true;
                _usedNitroCount++;
                m_propertyManager.RemainingNitroUses--;
                // Free (buff) uses are spent first, and an inventory item is consumed only once
                // the remaining uses drop below TakeItemNitro. With 2 buff uses and 3 items (5
                // remaining, TakeItemNitro 3), the first two uses leave 4 and 3 and take no item.
                // The next three leave 2, 1 and 0 and take one item each.
                if (m_propertyManager.RemainingNitroUses < TakeItemNitro)
                {
                    TakeItemNitro--;
                    ItemManager.Instance.ChangeItemCount(ItemManager.Instance.NitroItemId, -1, true);
                    HSDKManager.DlogItemFlow((int)HDlogDefine.ItemFlowMBehavior.InGameUse, ItemManager.Instance.NitroItemId, 1, ItemManager.Instance.GetItemCount(ItemManager.Instance.NitroItemId), (int)HDlogDefine.ItemFlowMGetReson.NitroUseInGame, (int)HDlogDefine.ItemFlowMUseResult.Success, 1);
                }

                TaskManager.instance.SubmitTask(TaskSubType.UseItem, ItemManager.Instance.NitroItemId.ToString());
                OnNitro.SafeCall(m_propertyManager.RemainingNitroUses);
                // The timer and the stored full duration start equal, so the HUD can show the
                // fraction of nitro left.
                m_nitroTimer = m_lastNitroDuration = m_propertyManager.GetNitroDuration();

                // Uses exact equality, so the broadcast is sent only at the moment today's count
                // reaches 100.
                if (TaskManager.instance.GetNitroUsedNumToday() == 100)
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
                    BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.User_Nitro, dic);
                }
            }
            else
            {
                View.PlayNitroSmoke();
                OnNitroFail.SafeCall();
            }
        }
    }

    /// <summary>
    /// Turns on super nitro and normal nitro together without spending a use, and reports the
    /// unchanged count through OnNitro. FinishSuperNitro clears only the super flag and does not
    /// touch IsNitroOn.
    /// </summary>
    public void DoSuperNitro()
    {
        if (RRApplication.Instance.Game.HasGameFinished)
        {
            return;
        }
        if (TimeManager.isPaused)
        {
            return;
        }
        IsSuperNitroOn = true;
        IsNitroOn = true;
        OnNitro.SafeCall(m_propertyManager.RemainingNitroUses);
        OnSuperNitro.SafeCall();
    }

    public void FinishSuperNitro()
    {
        IsSuperNitroOn = false;
        OnSuperNitroFinish.SafeCall();
    }

    public void DoModifyMaxSpeed()
    {
        OnModifyMaxSpeed.SafeCall();
    }

    public void FinishModifyMaxSpeed()
    {
        OnFinishModifyMaxSpeed.SafeCall();
    }

    public void DoInvincible()
    {
        OnInvincible.SafeCall();
    }

    public void FinishInvincible()
    {
        OnFinishInvincible.SafeCall();
    }

    /// <summary>
    /// Each fuel source refills the tank and clears the engine's out-of-fuel flag, which
    /// HandleOutOfFuel sets, so the car can accelerate again.
    /// </summary>
    public void GetFuelPickup()
    {
        m_fuelTank.RegainFuel();
        m_engine.OutOfFuel = false;
    }

    public void RegainFuel(float fuel)
    {
        m_fuelTank.RegainFuel(fuel);
        m_engine.OutOfFuel = false;
    }

    /// <summary>
    /// Marks that the relive was used, fills the tank, and gives the same event, sound and HUD
    /// feedback as a fuel pickup.
    /// </summary>
    public void ReliveFullFuel()
    {
        HasRelive = true;
        m_fuelTank.ReliveFullFuel();
        m_engine.OutOfFuel = false;
        OnFuelCollect.SafeCall();
        DoctorAudio.Play("sfx_ui_getgas");
        RRApplication.Instance.UI.HUD.ShowReliveFullFuelAlert();
    }

    /// <summary>
    /// Both ways of gaining nitro also refresh the HUD count, so the display matches
    /// RemainingNitroUses.
    /// </summary>
    public void RegainNitro(int count)
    {
        m_propertyManager.RemainingNitroUses += count;
        RRApplication.Instance.UI.HUD.PickUpNitroAnimation();
        RRApplication.Instance.UI.HUD.SetNitroCount(m_propertyManager.RemainingNitroUses);
    }

    public void GetNitroPickup()
    {
        m_propertyManager.RemainingNitroUses++;
        RRApplication.Instance.UI.HUD.PickUpNitroAnimation();
        RRApplication.Instance.UI.HUD.SetNitroCount(m_propertyManager.RemainingNitroUses);
    }

    public int GetNitroCount()
    {
        return m_propertyManager.RemainingNitroUses;
    }

    public void TutorialSetLowFuel()
    {
        m_fuelTank.TutorialLowFuel();
    }

    /// <summary>
    /// A null argument returns at once and leaves the earlier nitro data and counts as they were.
    /// </summary>
    public void SetNitroData(NitroEngineData p_data)
    {
        if (p_data == null)
            return;

        m_propertyManager.NitroData = p_data;
        int nitroUses = 0;
        int inGameMax = CurrencyManager.Instance.GetInGameMaxNitro();
        if (StaticData.Race.ItemId.Contains("tutorial"))
        {
            nitroUses = inGameMax;
        }
        // The tutorial starts at the in-game maximum. Buff nitro is added and capped at the same
        // maximum. Item nitro then fills only the space left, limited by inventory. For example,
        // max 5, buff 2 and 10 items give nitroUses 2 and TakeItemNitro 3, for 5 in total.
        nitroUses = Mathf.Min(nitroUses + BuffManager.Instance.GetBuffNitro(RRApplication.Instance.Game.CurrentGameBuff), inGameMax);
        TakeItemNitro = Mathf.Min(inGameMax - nitroUses, ItemManager.Instance.GetNitroItemCount());
        nitroUses += TakeItemNitro;
        // The total is stored as both the data's NumberOfUses and the remaining count, so every
        // race starts with a full nitro stock.
        m_propertyManager.NitroData.NumberOfUses = nitroUses;

        m_propertyManager.RemainingNitroUses = nitroUses;
    }

    /// <summary>
    /// Links the fuel tank to the engine after base setup. This relies on m_fuelTank, which is
    /// created in SetCarModel.
    /// </summary>
    public override void InitializeEngine()
    {
        base.InitializeEngine();
        m_engine.UpdateNitroData();
        m_fuelTank.SetEngine(m_engine);
    }

    public void SetSlopeData(SlopeEngineData p_data)
    {
        m_propertyManager.SlopeData = p_data;
        m_engine.UpdateSlopeData();
    }

    /// <summary>
    /// Builds the gear box and fuel tank for the model and sets nitro stock last. maxFuel is the
    /// smaller of the model's fuel and the "max_fuel" switch.
    /// </summary>
    public override void SetCarModel(CarModel p_carModel)
    {
        base.SetCarModel(p_carModel);
        GearBox = new GearBox(m_propertyManager.BaseCarData.RPMCurve, this);
        float maxFuel = Mathf.Min(m_propertyManager.GetMaxFuel(), (float)HSwitchManager.GetOrDefault("max_fuel", 100));
        m_fuelTank = new CarFuelTank(maxFuel);
        // Buff fuel is capped at "max_extrafuel_item". Item fuel is capped at "max_item_fuel_item"
        // and then by the slots the buff leaves free. For example, cap 10, buff 8 and 5 items give
        // itemFuel min(3,5)=3, then min(2,3)=2.
        int buffFuel = Mathf.Min(HSwitchManager.GetOrDefault("max_extrafuel_item", 10), BuffManager.Instance.GetBuffFuel(RRApplication.Instance.Game.CurrentGameBuff));
        int itemFuel = Mathf.Min(HSwitchManager.GetOrDefault("max_item_fuel_item", 3), ItemManager.Instance.GetFuelItemCount());
        int freeSlots = HSwitchManager.GetOrDefault("max_extrafuel_item", 10) - buffFuel;
        itemFuel = Mathf.Min(freeSlots, itemFuel);
        m_fuelTank.SetExtraFuel(itemFuel, buffFuel);
        m_fuelTank.OnOutOfFuel += HandleOutOfFuel;
        SetNitroData(p_carModel.NitroData);
    }

    public void SetCarLevel(int level)
    {
        m_propertyManager.CarLevel = level;
    }

    private void HandleOutOfFuel()
    {
        m_engine.OutOfFuel = true;
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_outoffuel");
    }

    /// <summary>
    /// Refreshes the rev counter and fuel gauge each call, skipping any part whose object does not
    /// exist yet and doing nothing after the game ends.
    /// </summary>
    public void UpdateHUDValues()
    {
        if (RRApplication.Instance.Game.HasGameFinished)
        {
            return;
        }
        float nitro = m_lastNitroDuration != 0f ? m_nitroTimer / m_lastNitroDuration : 0f;
        if (m_nitroTimer <= 0f)
        {
            nitro = 1f - nitro;
        }
        if (GearBox != null)
        {
            RRApplication.Instance.UI.HUD.SetRevCounter(m_rpmHelper.GetRPM());
        }
        if (m_fuelTank != null)
        {
            RRApplication.Instance.UI.HUD.SetFuelGauge(m_fuelTank.FuelLevelNumber, m_fuelTank.ExtraFuelLevelNumber);
        }
    }

    public void InitHUDValues()
    {
        if (m_fuelTank != null)
        {
            RRApplication.Instance.UI.HUD.InitFuelGauge(HSwitchManager.GetOrDefault("max_fuel", 140) / HSwitchManager.GetOrDefault("fuel_unit", 10), m_fuelTank.ExtraFuelLevelNumber);
        }
    }

    /// <summary>
    /// Reads steering and throttle. While control is lost, 0 is fed into the filter so the smoothed
    /// value fades out, the throttle is held, and the steering push values are cleared.
    /// </summary>
    protected void HandleInputs()
    {
        if (m_lostControl)
        {
            ProcessAxisInput(0f);
            m_engine.IsAccelerating = true;
            m_lastPlayerInput = 0f;
            m_maxInputForce = 0f;
            PlayerView.SetTurningDirection(0);
        }
        else
        {
            InputHandler input = RRApplication.Instance.Input;
            float axis = input.GetHorizontalAxis();
            // The smoothed axis sets the actual lateral move. The raw axis is kept separately for
            // drift and hard-turn checks.
            float amount = ProcessAxisInput(axis) * GetCurrentTurningStrength() * TimeManager.deltaTime;
            m_engine.IsAccelerating = RRApplication.Instance.Configuration.RunOnRails || input.GetVerticalAxis() > 0f;
            m_engine.IsSteering = IsAboveDriftSpeedTolerance && Mathf.Abs(axis) > RRApplication.Instance.Configuration.TiltSteeringThreshold;

            m_lastPlayerInput = axis;
            m_maxInputForce = axis * GetCurrentTurningStrength() * TimeManager.deltaTime;
            // Without throttle the lateral move is 6% larger, for example 0.10 becomes 0.106.
            m_lateralController.IncrementOffset(m_engine.IsAccelerating ? amount : (amount * 1.06f));
            float angle = axis;
            // With no steering input the wheels lean into the curve. A LastCurvature of 2 is
            // clamped to 1 and gives an angle of -0.3.
            if (axis == 0f)
                angle = Mathf.Clamp(LastCurvature, -1f, 1f) * -0.3f;
            PlayerView.SetTurningDirection(angle);
        }
        if (UnityEngine.Input.GetKeyDown(KeyCode.Y))
        {
            DoNitro();
        }
    }

    /// <summary>
    /// Smooths steering with a moving average over a time window set by config plus weather. With a
    /// 0.1 s window and 0.04 s frames, three samples add up to 0.12 s, so the oldest is dropped,
    /// leaving 0.08 s. While paused no sample is added and the current average is returned.
    /// </summary>
    private float ProcessAxisInput(float p_frameInput)
    {

        if (!TimeManager.isPaused)
        {
            // Filter
            m_inputCache.Add(p_frameInput);
            m_deltaTimeCache.Add(TimeManager.deltaTime);

            float deltaTime = Sum(m_deltaTimeCache);

            // Moving average filter
            while (deltaTime > RRApplication.Instance.Configuration.InputFilterWindowDuration + RRApplication.Instance.Environment.WeatherInputFilter)
            {
                m_inputCache.RemoveAt(0);
                m_deltaTimeCache.RemoveAt(0);
                deltaTime = Sum(m_deltaTimeCache);
            }
        }
        // Just In Case...
        if (m_inputCache.Count == 0)
            return 0f;


        // Moving average
        return Sum(m_inputCache) / m_inputCache.Count;
    }

    private float Sum(IList<float> p_list)
    {
        float result = 0f;

        for (int i = 0; i < p_list.Count; i++)
            result += p_list[i];

        return result;
    }

    /// <summary>
    /// Lateral impacts with a zero force or zero sign are ignored. Any other impact causes loss of
    /// control until the lateral controller's impulse ends.
    /// </summary>
    public override void ApplyLateralImpact(float p_force, float p_forceSign = 0)
    {
        if (p_force != 0 && p_forceSign != 0)
        {
            base.ApplyLateralImpact(p_force, p_forceSign);
            m_lostControl = true;
        }
    }

    public override void ForceLateralOffset(float p_offset)
    {
        base.ForceLateralOffset(p_offset);
    }

    /// <summary>
    /// Pushes the car outward in curves above the tolerance and records LastCurvature with the
    /// opposite sign of the curve angle. This is skipped on rails and while control is lost, which
    /// also leaves the hard-turn drift flag as it was.
    /// </summary>
    protected void HandleCurveForce()
    {
        if (RRApplication.Instance.Configuration.RunOnRails || m_lostControl)
        {
            return;
        }

        float curveAngle = m_curvePosition.GetCurrentCurvatureHorizontal();
        float appliedForce = 0f;

        if (Mathf.Abs(curveAngle) > m_curveTolerance)
        {
            float curveSin = Mathf.Sin(curveAngle * Mathf.Deg2Rad);
            // The push grows with the sine of the curve angle. A 30° curve at a force of 3 over a
            // 0.02 s frame gives -0.5 × 0.02 × 3 = -0.03.
            appliedForce = curveSin * TimeManager.deltaTime * GetCurrentCurveForce() * -1f;
            m_lateralController.IncrementOffset(appliedForce);
            LastCurvature = -curveAngle;
        }
        else
        {
            LastCurvature = 0f;
        }

        m_lastCurveLateralForce = appliedForce;
        float hardTurnThreshold = RRApplication.Instance.Configuration.TiltDriftingThreshold;

        // A hard-turn drift needs strong input, a curve push larger than the steering push and of
        // the opposite sign (a push of 0 counts as positive), and speed above the drift tolerance.
        // For example, steering -0.02 against a curve push of 0.03 qualifies.
        m_isDriftingFromHardTurn = RRApplication.Instance.Configuration.DriftOnHardTurn && Mathf.Abs(m_lastPlayerInput) >= hardTurnThreshold
            && Mathf.Abs(appliedForce) > Mathf.Abs(m_maxInputForce) && (appliedForce >= 0) == (m_maxInputForce < 0)
            && IsAboveDriftSpeedTolerance;
    }

    /// <summary>
    /// Scales by speed per 100 KPH and by weather. A base of 2 at 150 KPH with weather factor 1
    /// gives 3.
    /// </summary>
    protected float GetCurrentCurveForce()
    {
        float speedFactor = m_engine.CurrentSpeedKPH / 100f;
        float weatherFactor = RRApplication.Instance.Environment.WeatherCurveFactor;
        return m_curveForce * speedFactor * weatherFactor;
    }

    protected override float GetCurrentCurveLateralForce()
    {
        return m_lastCurveLateralForce;
    }

    /// <summary>
    /// While touching another car outside PVP, or a prop car, both sides are held at their
    /// collision lateral offsets and the player's nitro is broken. Nothing happens if either side
    /// has a hiding buff. Only the player is pinned for prop cars.
    /// </summary>
    protected override void TreatCollisionStay(Collidable p_collidable)
    {
        if (p_collidable.type == Collidable.Type.Car && StaticData.RaceType != RaceType.PVP && !HasHidingBuff && !(p_collidable as CarCollidable).View.Controller.HasHidingBuff)
        {
            ForceLateralOffset(CollisionLastLateralOffset);
            (p_collidable as CarCollidable).View.Controller.ForceLateralOffset((p_collidable as CarCollidable).View.Controller.CollisionLastLateralOffset);
            m_engine.BreakNitro();
            base.TreatCollisionStay(p_collidable);
        }
        else if (p_collidable.type == Collidable.Type.PropCar && !HasHidingBuff && !(p_collidable as PropCarCollidable).mover.HasHidingBuff)
        {
            ForceLateralOffset(CollisionLastLateralOffset);
            m_engine.BreakNitro();
            base.TreatCollisionStay(p_collidable);
        }
    }

    /// <summary>
    /// Handles the first hit, and does nothing at all under a hiding buff. num is the speed
    /// difference in masked units that is reported through onCollision: the player's own masked
    /// speed for props, the gap between masked speeds for cars, and 0 for anything else.
    /// </summary>
    protected override void TreatCollision(Collidable p_collidable)
    {
        if (HasHidingBuff)
        {
            return;
        }
        float num;
        if (p_collidable.type == Collidable.Type.Prop)
        {
            m_hitPropCount++;
            PropAutoMover pm = p_collidable.gameObject.GetComponent<PropAutoMover>();
            if (pm != null)
            {
                m_hitPropIndexList.Add(pm.Data.PropIndex);
            }
            if (StaticData.RaceType == RaceType.Endless)
            {
                m_fuelTank.EndlessLosePropCollisionFuel();

            }
            else
            {
                m_fuelTank.LosePropCollisionFuel();
            }
            float lateralOffset = LateralOffset;
            num = CurrentSpeedKPHMasked;
            // The spin direction and the later impact sign both come from the lateral offset
            // before ResetPosition, so the spin is away from the side the car was on.
            ECarAnimation animation = lateralOffset >= 0 ? ECarAnimation.SpinLeft : ECarAnimation.SpinRight;
            View.AnimController.OverridePlay(animation);
            ResetPosition(0.5f);
            // The override only lowers speed: it applies when current speed is at or above
            // SpeedBoost, so a prop hit never raises speed to the boost value.
            if (p_collidable.OverrideSpeed)
            {
                if (CurrentSpeedKPH >= p_collidable.SpeedBoost)
                    m_engine.OverrideSpeedKPH(p_collidable.SpeedBoost);
            }
            else
            {
                m_engine.ApplySpeedBostKPH(p_collidable.SpeedBoost);
            }

            if (p_collidable.LateralImpact)
                ApplyLateralImpact(p_collidable.LateralForce, lateralOffset >= 0 ? 1f : -1f);
        }
        else if (p_collidable.type == Collidable.Type.Car && StaticData.RaceType != RaceType.PVP)
        {
            if ((p_collidable as CarCollidable).View.Controller.HasHidingBuff)
            {
                return;
            }
            // The other car's KPH is masked with the player's model and level so both sides of the
            // difference use the same scale.
            num = Mathf.Abs(CarUpgradeManager.Instance.GetMaskedCarSpeed(PropertyManager.CarModel, PropertyManager.CarLevel, (p_collidable as CarCollidable).GetCurrentSpeedInKPH()) - CurrentSpeedKPHMasked);
            m_fuelTank.LoseCarCollisionFuel();
            ForceLateralOffset(CollisionLastLateralOffset);
            base.TreatCollision(p_collidable);
            OnCarCollision.SafeCall();
            m_carCollisionCount++;
            m_carCollisionPosList.Add(CurrentTravelled);

        }
        else if (p_collidable.type == Collidable.Type.PropCar)
        {
            if ((p_collidable as PropCarCollidable).mover.HasHidingBuff)
            {
                return;
            }
            num = Mathf.Abs(CarUpgradeManager.Instance.GetMaskedCarSpeed(PropertyManager.CarModel, PropertyManager.CarLevel, (p_collidable as PropCarCollidable).mover.CurrentSpeedKPH) - CurrentSpeedKPHMasked);
            // Nitro and invincibility skip the pin to the collision offset, but the hit is still
            // counted and reported.
            if (!IsNitroOn && !IsInvincible)
            {
                ForceLateralOffset(CollisionLastLateralOffset);
            }
            base.TreatCollision(p_collidable);
            OnCarCollision.SafeCall();
            m_carCollisionCount++;
            m_carCollisionPosList.Add(CurrentTravelled);

        }
        else
        {
            num = 0f;
        }
        // Car hits in PVP were not handled above, so they are not reported either. Every other
        // type, including unhandled ones with num 0, fires onCollision.
        if (p_collidable.type != Collidable.Type.Car || StaticData.RaceType != RaceType.PVP)
        {
            onCollision.SafeCall(num);
        }
    }

    /// <summary>
    /// Leaving a car or prop car that was recorded as a back collision sets the acceleration
    /// override. DoFrontCollision clears it again.
    /// </summary>
    protected override void TreatCollisionExit(Collidable p_collidable)
    {
        if (p_collidable.type == Collidable.Type.Car && StaticData.RaceType != RaceType.PVP && _collisionMap.ContainsKey(p_collidable) && _collisionMap[p_collidable] == _backCollision)
        {
            m_accelOverride = true;
        }
        else if (p_collidable.type == Collidable.Type.PropCar && _collisionMap.ContainsKey(p_collidable) && _collisionMap[p_collidable] == _backCollision)
        {
            m_accelOverride = true;
        }

        base.TreatCollisionExit(p_collidable);
    }

    /// <summary>
    /// Rear-ending a prop car costs speed and fuel and plays the back animation unless nitro or
    /// invincibility is on. The prop car is notified either way.
    /// </summary>
    protected override void DoBackCollision(Collidable p_otherCollidable)
    {
        if (p_otherCollidable.type == Collidable.Type.PropCar)
        {
            if (!IsNitroOn && !IsInvincible)
            {
                View.AnimController.OverridePlay(ECarAnimation.CollisionBack);
                m_engine.ApplySpeedBostKPH(View.ModelCollidable.SpeedBoost);

                m_fuelTank.EndlessLoseCarBackCollisionFuel();
            }

            (p_otherCollidable as PropCarCollidable).DoCollisionByCarBack(this);
        }

        if (StaticData.RaceType == RaceType.Endless)
        {
            if ((p_otherCollidable.type == Collidable.Type.PropCar) || (p_otherCollidable.type == Collidable.Type.Car))
            {
                EndlessProcess.instance.AddScore(0);
            }
        }

        OnCarBackCollision.SafeCall();
    }

    protected override void DoFrontCollision(Collidable p_otherCollidable, float p_speedDiff)
    {
        m_accelOverride = false;

        // The particle spawns halfway between the other collidable and the player's last collision
        // position.
        Vector3 position = (p_otherCollidable.Transform.position + CollisionLastWorldPosition) / 2f;
        GameObject gameObject = ResourceMapper.Instance.Particles.FrontalCollisionParticle.Spawn(RRApplication.Instance.Track.transform, position);
        gameObject.SetActive(true);

        if (p_otherCollidable.type == Collidable.Type.PropCar)
        {
            var collider = p_otherCollidable as PropCarCollidable;
            collider.DoCollisionByCarFront(this, p_speedDiff);
            if (!IsNitroOn && !IsInvincible)
            {

                // Hitting a prop car coming the other way applies the front-collision debuff and
                // spins the car away from the side the other car is on. A same-direction prop car
                // only plays the front animation. Fuel loss follows the same split.
                if (collider.mover.isBackward)
                {
                    _frontalCollisionDuration = 0f;
                    ApplyFrontCollisionDebuff((p_otherCollidable as PropCarCollidable).mover.CurrentSpeed, p_speedDiff);
                    float lateralOffsetX = collider.mover.LastFramePosition.x - View.LastFramePosition.x;
                    ECarAnimation animation = lateralOffsetX >= 0 ? ECarAnimation.SpinRight : ECarAnimation.SpinLeft;
                    View.AnimController.OverridePlay(animation);
                }
                else
                {
                    View.AnimController.OverridePlay(ECarAnimation.CollisionFront);
                }

                if ((p_otherCollidable as PropCarCollidable).mover.isBackward)
                {
                    m_fuelTank.EndlessLoseCarTowardCollisionFuel();
                }
                else
                {
                    m_fuelTank.EndlessLoseCarFrontCollisionFuel();
                }
            }
        }
        else
        {
            View.AnimController.OverridePlay(ECarAnimation.CollisionFront);
        }

        // Endless scoring gives 5000 for a head-on prop car and 1000 for other cars. The analytics
        // event is logged only when the hit was not shielded by nitro or invincibility.
        if (StaticData.RaceType == RaceType.Endless)
        {
            if ((p_otherCollidable.type == Collidable.Type.PropCar) || (p_otherCollidable.type == Collidable.Type.Car))
            {
                if (p_otherCollidable.type == Collidable.Type.PropCar && (p_otherCollidable as PropCarCollidable).mover.isBackward)
                {
                    EndlessProcess.instance.AddScore(5000);
                }
                else
                {
                    EndlessProcess.instance.AddScore(1000);
                }

                if (p_otherCollidable.type == Collidable.Type.PropCar)
                {
                    if (!IsNitroOn && !IsInvincible)
                    {
                        PropCarAutoMover groupIndex = (p_otherCollidable as PropCarCollidable).mover;
                        var type = DlogEndLessPropCarCollisionType.FrontCollision;
                        if (groupIndex.isBackward)
                        {
                            type = DlogEndLessPropCarCollisionType.TowardCollision;
                        }
                        HSDKManager.DlogCustomEventFlow("endless_propcar_collision", groupIndex.GroupName, groupIndex.PropIndex.ToString(), ((int)type).ToString());
                    }
                }
            }
        }
        OnCarFrontCollision.SafeCall();
    }

    /// <summary>
    /// A positive or zero force sign plays the left collision animation. Prop-car side hits are
    /// ignored while nitro or invincibility is on, but particles, the other side's notice and
    /// Endless score still apply.
    /// </summary>
    public override void DoLateralCollision(Collidable p_otherCollidable, float p_forceSign)
    {
        ECarAnimation type = p_forceSign >= 0 ? ECarAnimation.CollisionLeft : ECarAnimation.CollisionRight;
        if (p_otherCollidable.type == Collidable.Type.PropCar && (IsNitroOn || IsInvincible))
        {
            //do nothing if player use nitro or buff item
        }
        else
        {
            View.AnimController.OverridePlay(type);
            ApplyLateralImpact(View.ModelCollidable.LateralForce, p_forceSign);
            m_engine.ApplySpeedBostKPH(-View.ModelCollidable.LateralSpeedLoss);
        }

        if (type == ECarAnimation.CollisionLeft || p_otherCollidable.type == Collidable.Type.PropCar)
        {
            Vector3 position = (p_otherCollidable.Transform.position + CollisionLastWorldPosition) / 2f;
            GameObject gameObject = ResourceMapper.Instance.Particles.LateralCollisionParticle.Spawn(RRApplication.Instance.Track.transform, position);
            gameObject.SetActive(true);
        }

        // The other side is told about the hit: enemy cars through CollidedWithPlayer, prop cars
        // with the opposite force sign.
        if (p_otherCollidable.type == Collidable.Type.Car)
        {
            (((p_otherCollidable as CarCollidable).View.Controller) as EnemyCar).CollidedWithPlayer();
        }
        else if (p_otherCollidable.type == Collidable.Type.PropCar)
        {
            (p_otherCollidable as PropCarCollidable).DoLateralCollision(this, -p_forceSign);

            if (!IsNitroOn && !IsInvincible)
            {
                m_fuelTank.EndlessLoseCarLateralCollisionFuel();
                PropCarAutoMover groupIndex = (p_otherCollidable as PropCarCollidable).mover;
                HSDKManager.DlogCustomEventFlow("endless_propcar_collision", groupIndex.GroupName, groupIndex.PropIndex.ToString(), ((int)DlogEndLessPropCarCollisionType.LateralCollision).ToString());
            }
        }

        if (StaticData.RaceType == RaceType.Endless)
        {
            if ((p_otherCollidable.type == Collidable.Type.PropCar) || (p_otherCollidable.type == Collidable.Type.Car))
            {
                EndlessProcess.instance.AddScore(800);
            }
        }
    }

    public override float GetCarWidth()
    {
        return PlayerView.Width;
    }

    public override float GetTrackSlopeAngle()
    {
        return m_curvePosition.GetCurrentSlope();
    }

    /// <summary>
    /// Gives the slope change as a central difference at ±0.00012 around the car's position.
    /// Endless tracks read the baked slope at the travelled percentage, and other races read the
    /// curve at its current percent.
    /// </summary>
    public float GetSlopeDifference()
    {
        if (StaticData.RaceType != RaceType.Endless)
        {
            float tp = m_curvePosition.CurrentPercent;
            float difference = m_curvePosition.GetSlopeAt(tp + 0.00012f) - m_curvePosition.GetSlopeAt(tp - 0.00012f);
            return difference;
        }
        else
        {
            float tp = m_curvePosition.TravelledPercentage;
            float difference = HRaceDataManager.instance.baker.GetSlopeAt(tp + 0.00012f) - HRaceDataManager.instance.baker.GetSlopeAt(tp - 0.00012f);
            return difference;
        }
    }

    /// <summary>
    /// After the base handling, any RaceCollectible on the touched object is collected.
    /// </summary>
    public override void Collided(Collider p_other)
    {
        base.Collided(p_other);

        RaceCollectible collectible = p_other.gameObject.GetComponent<RaceCollectible>();
        if (collectible != null)
        {
            collectible.Collect();
        }
    }

    internal void SetMotorData(List<AudioClip> p_list, float p_minMotorPitch, float p_maxMotorPitch, AudioMixerGroup p_mixerGroup)
    {
        m_motorSounds = p_list;
        m_minMotorPitch = p_minMotorPitch;
        m_maxMotorPitch = p_maxMotorPitch;
        EngineAudioMixerGroup = p_mixerGroup;
    }

    private float m_jumpThreshold = -1.46f;
    private float m_gravity = 0.75f;
    private float m_lastVerticalCurvature;
    private float m_verticalOffset = 0f;
    private float m_verticalSpeed = 0f;
    private bool m_isJumping = false;

    private void HandleJumpForce()
    {
        if (!m_isJumping)
        {
            float verticalCurvature = m_curvePosition.GetCurrentSlope();
            float difference = m_lastVerticalCurvature - verticalCurvature;

            HDebug.Log(string.Format("Difference: {0} Jump threshold: {1}", difference, m_jumpThreshold));

            if (Mathf.Abs(difference) > 0f && difference < m_jumpThreshold)
            {
                m_verticalSpeed = 20f;
                m_verticalOffset += m_verticalSpeed * TimeManager.deltaTime;
                PlayerView.SetVerticalOffset(m_verticalOffset);
                m_isJumping = true;
            }
        }
        else
        {
            m_verticalSpeed -= m_gravity;
            m_verticalOffset += m_verticalSpeed * TimeManager.deltaTime;

            HDebug.Log(string.Format("Jumping! Speed: {0} Offset: {1}", m_verticalSpeed, m_verticalOffset));

            if (m_verticalOffset <= 0)
            {
                m_verticalOffset = 0f;
                m_verticalSpeed = 0f;
                m_isJumping = false;
            }

            PlayerView.SetVerticalOffset(m_verticalOffset);
        }

        m_lastVerticalCurvature = m_curvePosition.GetCurrentSlope();
    }

    /// <summary>
    /// These three calls cast the track view to the player view type.
    /// </summary>
    public void ResetPosition(float time = 0)
    {
        (m_trackView as PlayerCarTrackView).ResetPosition(time);
    }

    public void PlayBlink(float time = 0)
    {
        (m_trackView as PlayerCarTrackView).PlayBlink(time);
    }
    public void StopBlink()
    {
        (m_trackView as PlayerCarTrackView).StopBlink();
    }
}
