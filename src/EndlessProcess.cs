/*
 * Tracks an endless-mode run: a distance-based score built up each frame, points added from other
 * events, and the reward boxes collected along the way. Between game start and finish, each Update
 * turns the metres travelled since the last frame into score, weighted by how long the lap timer
 * has run. The same distance is charged to the fuel tank. Metres are scaled by a factor computed
 * once from the car's speed stats.
 */
using System.Collections.Generic;
using UnityEngine;

using System;

/// <summary>
///  无尽模式处理
/// </summary>
public class EndlessProcess : MonoBehaviour
{
    public static EndlessProcess instance
    {
        get { return m_instance; }
    }

    public int Score
    {
        get
        {
            // Distance score is rounded up before adding; e.g. 12.2 distance points and 500 other
            // points give 513.
            return Mathf.CeilToInt(m_disScore) + m_otherScore;
        }
    }

    public event Action ScoreChange;

    public void AddScore(int score)
    {
        m_otherScore += score;
        // Raises the local score event, then the manager's event with the amount just added.
        ScoreChange.SafeCall();
        EndlessManager.instance.onAddScoreCoin.SafeCall(score);
    }

    public float GetMeters()
    {
        // Zero marks the factor as not yet computed, so it is calculated on first use and then
        // reused.
        if (m_disFactor == 0)
        {
            CalculateDisFactor();
        }
        PlayerCar pc = RRApplication.Instance.Game.PlayerCar;
        // Raw metres since the starting offset, scaled by the speed factor.
        float meter = pc.Evaluator.DistanceInMeters(pc.Evaluator.TravelledPercentage - pc.Evaluator.StartingOffset);
        return meter * m_disFactor;
    }

    public List<FreeGiftResource> DropedBoxAwards
    {
        get
        {
            return m_boxAwards;
        }
    }

    public void AddDropedBox(int awardId)
    {
        if (m_boxAwards == null)
        {
            m_boxAwards = new List<FreeGiftResource>();
        }
        // The award id is resolved to its resource before storing. The HUD count refresh is
        // skipped when no application instance exists.
        FreeGiftResource resource = CommonAwardManager.Instance.GetAward(awardId);
        m_boxAwards.Add(resource);
        if (RRApplication.Instance != null)
        {
            RRApplication.Instance.UI.HUD.RefreshDropBoxNum();
        }
    }

    public void AddDropedBox(List<int> awardIds)
    {
        for (int i = 0; i < awardIds.Count; i++)
        {
            AddDropedBox(awardIds[i]);
        }
    }

    public void ClearDropedBox()
    {
        if (m_boxAwards != null)
        {
            m_boxAwards.Clear();
        }
    }

    void Awake()
    {
        m_instance = this;
        m_boxAwards = new List<FreeGiftResource>();
    }

    void OnDestry()
    {
        m_instance = null;
    }

    void Update()
    {
        CalculateDisScore();
    }

    private void CalculateDisFactor()
    {
        List<float> carUnitProperties = CarUnitManager.instance.GetCarUnitProperty();
        ICarPropertyManager playerCar = RRApplication.Instance.Game.PlayerCar.PropertyManager;
        int carSpeed = CarUpgradeManager.Instance.GetMaskedCarSpeed(playerCar.CarModel, playerCar.CarLevel);
        if (HSwitchManager.GetOrDefault("endless_car_upgrade_speed_enable", 0) == 0)
        {
            int commonCarSpeed = CarUpgradeManager.Instance.GetMaskedCarSpeed(playerCar.CarModel, 1);
            // With the switch off (default 0), the upgraded speed plus the unit bonus is divided
            // by the same model's level-1 speed; e.g. 120 and 100 with a bonus of 10 give 1.3.
            // With the switch on, the divisor is the current speed, so (120+10)/120 ≈ 1.083.
            m_disFactor = (carSpeed + carUnitProperties[1]) / commonCarSpeed;
        }
        else
        {
            m_disFactor = (carSpeed + carUnitProperties[1]) / carSpeed;
        }
    }

    private void CalculateDisScore()
    {
        if (!RRApplication.Instance.Game.HasGameStarted || RRApplication.Instance.Game.HasGameFinished)
        {
            return;
        }
        float disSec = 0;
        PlayerCar pc = RRApplication.Instance.Game.PlayerCar;
        float totalTime = pc.LapTimes.CurrentTime;
        // Multiplier by elapsed lap time: up to 30 s gives 1, up to 120 s gives 1.5, up to 300 s
        // gives 2, and beyond that 3.
        if (totalTime <= 30)
        {
            disSec = 1;
        }
        else if (totalTime <= 120)
        {
            disSec = 1.5f;
        }
        else if (totalTime <= 300)
        {
            disSec = 2;
        }
        else
        {
            disSec = 3;
        }
        float meter = GetMeters();
        // Only this frame's new distance is scored, at the multiplier in force now; e.g. 10 m
        // driven at 200 s adds 20.
        m_disScore += (meter - m_lastMeters) * disSec;
        RRApplication.Instance.Game.PlayerCar.FuelTank.EndlessLoseDistanceFuel(meter - m_lastMeters);
        m_lastMeters = meter;
    }

    private static EndlessProcess m_instance;

    private float m_disScore;
    private int m_otherScore;
    private List<FreeGiftResource> m_boxAwards;
    private float m_lastMeters;
    private float m_disFactor;
    public bool IsQuitGame;
}
