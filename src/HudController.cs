using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controller of the race HUD: passes the driving buttons on as events and the race values on to
/// the HudView.
/// </summary>
public class HudController : BaseController
{
    public Action<bool> onAcceleratorPress;
    public Action<bool> onLeftPress;
    public Action<bool> onRightPress;
    public Action<bool> onNitroPress;

    protected override string m_path
    {
        get { return "HUD"; }
    }

    protected HudView m_view
    {
        get { return base.m_view as HudView; }
    }

    /// <summary>
    /// English ordinal suffix: 1 "st", 2 "nd", 3 "rd", 11 to 13 "th", 21 "st", and so on.
    /// </summary>
    public static string GetOrdinal(int p_position)
    {
        int lastTwo = Math.Abs(p_position) % 100;
        if (lastTwo >= 11 && lastTwo <= 13)
            return "th";
        switch (lastTwo % 10)
        {
            case 1: return "st";
            case 2: return "nd";
            case 3: return "rd";
            default: return "th";
        }
    }

    public void OnAcceleratorPress(bool p_pressed)
    {
        if (onAcceleratorPress != null)
            onAcceleratorPress(p_pressed);
    }

    public void OnLeftPress(bool p_pressed)
    {
        if (onLeftPress != null)
            onLeftPress(p_pressed);
    }

    public void OnRightPress(bool p_pressed)
    {
        if (onRightPress != null)
            onRightPress(p_pressed);
    }

    public void OnNitroPress(bool p_pressed)
    {
        if (onNitroPress != null)
            onNitroPress(p_pressed);
    }

    public void SetRevCounter(float p_value)
    {
        m_view.SetRevCounter(p_value);
    }

    public void InitFuelGauge(float p_value, int p_extraNumber)
    {
        m_view.InitFuelGauge(p_value, p_extraNumber);
    }

    public void SetFuelGauge(float p_value, int p_extraNumber)
    {
        m_view.SetFuelGauge(p_value, p_extraNumber);
    }

    public void SetNitroCount(int p_count)
    {
        m_view.SetNitroCount(p_count);
    }

    public void PickUpNitroAnimation()
    {
        m_view.PickUpNitro();
    }

    /// <summary>   The race ended on an empty tank: the pause button goes and the race-over view (retry) shows.   **/
    public void ShowRaceOver()
    {
        m_view.OnGameEnd();
        m_view.SetRaceOverFlagActive(true);
    }

    public void ShowReliveFullFuelAlert()
    {
        m_view.ShowReliveFullFuelAlert();
    }

    public void SetBossCarDistance(bool p_isShow, float p_lapLength, float p_bossDistance, float p_distance)
    {
        m_view.SetBossCarDistance(p_isShow, p_lapLength, p_bossDistance, p_distance);
    }

    public void FlyBox(Vector3 p_startWorldPos, List<int> p_awardIds)
    {
        m_view.FlyBox(p_startWorldPos, p_awardIds);
    }

    public void RefreshDropBoxNum()
    {
        m_view.RefreshDropBoxNum();
    }

    public void RefreshRaceCoinNum()
    {
        m_view.RefreshCoinNum();
    }

    public void BossCarDopBox()
    {
        // The boss car's dropped box: the box count on the HUD follows the boxes collected.
        m_view.RefreshDropBoxNum();
    }

    protected override void Start()
    {
        base.Start();
        RRApplication.Instance.onInitializationComplete += HandleInitializationComplete;
    }

    // The HUD's nitro count follows each nitro fired.
    private void HandleInitializationComplete()
    {
        RRApplication.Instance.Game.PlayerCar.OnNitro += SetNitroCount;
    }

    /// <summary>   Pauses the race and shows the pause screen.   **/
    public void OnPauseClick()
    {
        if (RRApplication.Instance.Game.HasGameFinished)
            return;
        TimeManager.Pause(true);
        RRApplication.Instance.UI.Pause.Show();
    }

    /// <summary>   The race goes on after p_waitTime seconds (the resume countdown).   **/
    public void OnResumeClick(float p_waitTime)
    {
        StartCoroutine(ResumeCR(p_waitTime));
    }

    private IEnumerator ResumeCR(float p_waitTime)
    {
        if (p_waitTime > 0f)
            yield return new WaitForSeconds(p_waitTime);
        TimeManager.Unpause();
    }

    /// <summary>
    /// The race values each frame: the countdown before the start, then lap, position, race
    /// time, speed, coins collected and fuel of the player's car.
    /// </summary>
    private void Update()
    {
        GameManager game = RRApplication.Instance.Game;
        if (m_view == null || game.PlayerCar == null || game.HasGameFinished)
            return;
        if (!game.HasGameStarted)
        {
            m_view.SetLapInfoMessage(game.Countdown > 0 ? game.Countdown.ToString() : string.Empty);
            return;
        }
        m_view.SetLapInfoMessage(string.Empty);
        m_view.SetLaps(Mathf.Min(game.PlayerCar.Evaluator.CurrentLap + 1, game.TotalLaps), game.TotalLaps);
        m_view.SetHUDPosition(game.PlayerPosition, GetOrdinal(game.PlayerPosition));
        TimeSpan time = TimeSpan.FromSeconds(game.PlayerCar.LapTimes.CurrentTime);
        m_view.SetCurrentTime((int)time.TotalMinutes, time.Seconds, time.Milliseconds);
        SpeedConverterUtils.SpeedUnity unit = UserProfilePersistence.Instance.UserProfile.FavoriteSpeedUnity;
        float speed = SpeedConverterUtils.ConvertSpeed(SpeedConverterUtils.SpeedUnity.KilometersPerHour, unit, game.PlayerCar.CurrentSpeedKPHMasked);
        m_view.SetSpeed(Mathf.RoundToInt(speed).ToString(), unit.ToString().ToLower());
        m_view.RefreshCoinNum();
        game.PlayerCar.UpdateHUDValues();
        // The endless race shows its distance and score in place of laps and time.
        if (StaticData.RaceType == RaceType.Endless && EndlessProcess.instance != null)
        {
            m_view.SetMeters((int)EndlessProcess.instance.GetMeters());
            m_view.SetScores(EndlessProcess.instance.Score);
        }
    }

    public void OnRetryClick()
    {
        RRApplication.Instance.RetryGame();
    }

    public void OnRetryClick_OutOfFuel()
    {
        // Retrying after running out of fuel may offer the trial car first.
        RRApplication.Instance.RetryGame(true);
    }

    public void OnRetryClick_Rewards()
    {
        RRApplication.Instance.RetryGame(true);
    }

    public void OnNextResultsClick()
    {
        // Back to the map, which shows the next race of the cup.
        TimeManager.Reset();
        LoadingManager.LoadScene(EProjectScene.Map, 0f, true);
    }

    public void OnMapResultsClick()
    {
        TimeManager.Reset();
        LoadingManager.LoadScene(EProjectScene.Map);
    }

    public void OnVoiceClick()
    {
        // Switches the race speech on or off and keeps the choice in the profile.
        UserProfile profile = UserProfilePersistence.Instance.UserProfile;
        profile.SpeechOn = !profile.SpeechOn;
        m_view.SetVoiceSwitch(profile.SpeechOn);
    }
}
