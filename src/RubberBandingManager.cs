/*
 * MonoBehaviour that, once a race starts, compares the player's race position with an expected
 * position taken from sorted key points along the race, and keeps a running average of the
 * player's speed. GetRubberBandBonus turns both into a speed change for an enemy car. Adjustments
 * wait until 60% of the player car's zero-to-max time has passed.
 */
using UnityEngine;

public class RubberBandingManager : MonoBehaviour
{
	private bool m_active;

	private float m_activationTimer;

	private RubberBandingData m_data;

	private PlayerCar m_player;

	private float m_totalLaps;

	private float m_playerExpectedPosition;

	private float m_playerPosition;

	private float m_playerAverageSpeed;

	private float m_playerAverageSpeedNorm;

	private float m_minRacePercentage;

	private float m_maxRacePercentage;

	public int PlayerPosition
	{
		get
		{
			return (int)m_playerPosition;
		}
	}

	public int PlayerExpectedPosition
	{
		get
		{
			return (int)m_playerExpectedPosition;
		}
	}

	public float AveragePlayerSpeed
	{
		get
		{
			return m_playerAverageSpeed;
		}
	}

	public float AveragePlayerSpeedNorm
	{
		get
		{
			return m_playerAverageSpeedNorm;
		}
	}

	public static float GetEnemyMaxSpeedKPH(float p_enemySpeedFactor)
	{
		RubberBandingData rubberBanding = RRApplication.Instance.RaceDataManager.Data.RubberBanding;
		float referencePlayerSpeed = RRApplication.Instance.RaceDataManager.Data.ReferencePlayerSpeed;
		float maxSpeedKPH = RRApplication.Instance.Game.PlayerCar.MaxSpeedKPH;
        // The speed blends the reference player speed and the player car's max speed by the
        // configured factors, then scales by the enemy factor.
        return p_enemySpeedFactor * (rubberBanding.ReferenceSpeedFactor * referencePlayerSpeed + rubberBanding.ActualSpeedFactor * maxSpeedKPH);
	}

	private void Start()
	{
		// Init is hooked to the game-start event, so race data is read each time a race begins.
		RRApplication.Instance.Game.onGameStart += Init;
	}

	private void Init()
	{
		m_data = RRApplication.Instance.RaceDataManager.Data.RubberBanding;
		if (m_data != null)
		{
			m_player = RRApplication.Instance.Game.PlayerCar;
			m_activationTimer = m_player.ZeroToMaxInSeconds * 0.6f;
			m_totalLaps = RRApplication.Instance.RaceDataManager.Data.NumberOfLaps;
			// Sorting lets the first and last key points bound the race percentage; the list needs
			// at least one point.
			m_data.RubberBandPositions.Sort();
			m_minRacePercentage = m_data.RubberBandPositions[0].RacePercentage;
			m_maxRacePercentage = m_data.RubberBandPositions[m_data.RubberBandPositions.Count - 1].RacePercentage;
		}
	}

	private void Update()
	{
		if (m_player == null)
		{
			return;
		}
		if (!m_active)
		{
			m_activationTimer -= TimeManager.deltaTime;
			if (m_activationTimer <= 0f)
			{
				m_active = true;
			}
			else
			{
				return;
			}
		}
		// Distance travelled over lap count gives race progress, clamped into the key-point range.
		// The loop finds the pair of points around it and the expected position is interpolated
		// and rounded. Points 0.0→3 and 0.5→1 at progress 0.25 give t 0.5 and an expected position
		// of 2.
		float racePercentage = Mathf.Max(m_player.CurrentTravelled, 0f) / m_totalLaps;
		racePercentage = Mathf.Clamp(racePercentage, m_minRacePercentage, m_maxRacePercentage);
		KeyRacePositionPoint keyRacePositionPoint = m_data.RubberBandPositions[0];
		KeyRacePositionPoint keyRacePositionPoint2 = m_data.RubberBandPositions[m_data.RubberBandPositions.Count - 1];
		for (int i = 1; i < m_data.RubberBandPositions.Count; i++)
		{
			keyRacePositionPoint2 = m_data.RubberBandPositions[i];
			if (PercentageUtils.IsInBetween(racePercentage, keyRacePositionPoint.RacePercentage, keyRacePositionPoint2.RacePercentage))
			{
				break;
			}
			keyRacePositionPoint = keyRacePositionPoint2;
		}
		float t = Mathf.InverseLerp(keyRacePositionPoint.RacePercentage, keyRacePositionPoint2.RacePercentage, racePercentage);
		m_playerPosition = m_player.RacePosition + 1f;
		m_playerExpectedPosition = Mathf.Round(Mathf.Lerp(keyRacePositionPoint.ExpectedPosition, keyRacePositionPoint2.ExpectedPosition, t));
		// Halving the sum with the previous average each frame weights recent frames most; the
		// normalised value is clamped to 0.5–0.9.
		m_playerAverageSpeed = (m_playerAverageSpeed + m_player.CurrentSpeed) * 0.5f;
		m_playerAverageSpeedNorm = Mathf.Clamp(m_playerAverageSpeed / m_player.MaxSpeed, 0.5f, 0.9f);
	}

	public float GetRubberBandBonus(EnemyCar p_enemy)
	{
		return GetPositionRubberBandBonus(p_enemy) + GetSpeedRubberBandBonus(p_enemy);
	}

	/// <summary>
	/// A positive gap (player behind expected) lowers enemy speed and a negative gap raises it,
	/// scaled by BuffFactorByPosition and by 1.5% per place between the two cars. The result is
	/// clamped by MinSpeedFactor and MaxSpeedFactor of max speed and returned as a change from max
	/// speed. Max 100, gap 1, factor 0.1, no places between: target 90, bonus −10. When inactive it
	/// returns p_speedBonus unchanged.
	/// </summary>
	public float GetPositionRubberBandBonus(EnemyCar p_enemy, float p_speedBonus = 0f)
	{
		if (m_player == null || !m_active || !m_data.ActivatePositionRubberBand)
		{
			return p_speedBonus;
		}
		float maxSpeed = p_enemy.MaxSpeed + p_speedBonus;
		float positionGap = m_playerPosition - m_playerExpectedPosition;
		float targetSpeed = maxSpeed;
		float speedBuff = maxSpeed * positionGap * m_data.BuffFactorByPosition;
		// Equals the player's RacePosition minus the enemy's, since m_playerPosition already added
		// 1.
		float placesAhead = m_playerPosition - (float)p_enemy.RacePosition - 1f;
		float placeScale = 1f + placesAhead * 0.015f;
		targetSpeed = maxSpeed - speedBuff * placeScale;
		float clampedSpeed = Mathf.Min(Mathf.Max(maxSpeed * m_data.MinSpeedFactor, targetSpeed), maxSpeed * m_data.MaxSpeedFactor);
		return clampedSpeed - maxSpeed;
	}

	/// <summary>
	/// Enemies below half their normalised speed get no change. An average at the 0.9 cap gives
	/// zero slowdown. Lower averages slow enemies linearly, down to (1 − MinEnemySpeedFactor) of
	/// max speed when the average equals MinPlayerSpeedFactor. The place term is multiplied by 0,
	/// so place has no effect.
	/// </summary>
	private float GetSpeedRubberBandBonus(EnemyCar p_enemy)
	{
		if (m_player == null || !m_active || !m_data.ActivateAverageSpeedRubberBand || p_enemy.NormalizedSpeed < 0.5f)
		{
			return 0f;
		}
		float maxSpeed = p_enemy.MaxSpeed;
		float placesAhead = m_playerPosition - (float)p_enemy.RacePosition - 1f;
		float slowdown = maxSpeed * ((0.9f - m_playerAverageSpeedNorm) * (1f - m_data.MinEnemySpeedFactor) / (0.9f - m_data.MinPlayerSpeedFactor));
		float placeScale = 1f + 0f * placesAhead;
        return slowdown * placeScale * -1f;
	}
}
