/*
 * Shows a race HUD bar for the car directly ahead of the player, with its name, photo, VIP mark
 * and distance. Update re-evaluates that car on a fixed interval rather than every frame. When the
 * car changes, it looks up player info from the arena, ladder or rally manager, or falls back to
 * the car model's localized name and preview image. The distance is the absolute gap in meters
 * between the two cars' travelled positions, and the bar hides when there is no car ahead or that
 * car has passed the total lap count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NearbyView : MonoBehaviour
{

    [SerializeField]
    private GameObject m_bar;
    [SerializeField]
    private RawImage m_photo;
    [SerializeField]
    private Text m_name;
    [SerializeField]
    private Text m_distance;
    [SerializeField]
    private GameObject m_vipIcon;

    private BaseCar m_nearCar;
    private BaseCar m_tempCar;

    public BaseCar NearCar
    {
        get
        {
            return m_nearCar;
        }
    }

    private void Awake()
    {
        // The bar is disabled for endless races as soon as the view wakes.
        if (StaticData.RaceType == RaceType.Endless)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
    }

    private float m_time;

    /// <summary>
    /// Seconds between nearest-car checks. Subtracting the interval keeps the remainder: with 0.2
    /// and frames of 0.15 seconds, the first frame returns, and the second runs at 0.30, leaving
    /// 0.10.
    /// </summary>
    [SerializeField]
    private float m_checkInterval = 0.2f;

    private void Update()
    {
        m_time += Time.deltaTime;

        if (m_time < m_checkInterval)
        {
            return;
        }

        m_time -= m_checkInterval;

        // The name and photo reload only when the car ahead changes. The distance below is still
        // refreshed on every check.
        m_tempCar = GetNearCar();
        if (m_tempCar != m_nearCar)
        {
            m_nearCar = m_tempCar;
            if (m_nearCar != null)
            {
                PlayerBaceInfo playerInfo = null;
                // An empty UserID or "0" skips the player lookup, so such cars use the car-model
                // name and preview.
                if (!string.IsNullOrEmpty(m_nearCar.UserID) && m_nearCar.UserID != "0")
                {
                    if (StaticData.RaceType == RaceType.Arena)
                    {
                        playerInfo = ArenaManager.Instance.GetCurrentAi();
                    }
                    else if (StaticData.RaceType == RaceType.Ladder)
                    {
                        playerInfo = LadderManager.Instance.StartInfo.info;
                    }
                    else
                    {
                        playerInfo = RallyManager.Instance.GetRallyPlayer(StaticData.RallyId, m_nearCar.UserID);
                    }
                }
                // The VIP icon is reset first, so a VIP mark from the previous car never carries
                // over.
                m_vipIcon.SetActive(false);
                if (playerInfo != null)
                {
                    m_name.text = playerInfo.nickname;
                    // The avatar loads asynchronously. SetPhoto falls back to the car preview when
                    // the load yields no texture.
                    SpriteHelper.LoadPhoto(HDelegateReference.Build<Texture>((texture) =>
                    {
                        SetPhoto(texture);
                    }), playerInfo.avatar);
                    if (playerInfo.IsVip > 0)
                    {
                        m_vipIcon.SetActive(true);
                    }
                }
                else
                {
                    m_name.text = TextLocalization.Localize(string.Format("{0}_name", m_nearCar.View.CarModelId));
                    SpriteHelper.SetPhoto(m_photo, "car_previews/" + m_nearCar.View.CarModelId);
                }
            }
        }

        if (m_distance != null)
        {
            // At this point m_tempCar and m_nearCar hold the same car. The bar shows while that
            // car's current lap is within the total lap count.
            if (m_nearCar != null && m_tempCar.Evaluator.CurrentLap <= RRApplication.Instance.Game.TotalLaps)
            {
                // Formatted with one decimal; for example, players at 1250.0 m and 1237.4 m give
                // 12.6.
                m_distance.text = string.Format(TextLocalization.Localize("nearby_distance"), string.Format("{0:n1}", GetDistance(m_nearCar)));
                if (!m_bar.activeSelf)
                {
                    m_bar.SetActive(true);
                }
            }
            else
            {
                if (m_bar.activeSelf)
                {
                    m_bar.SetActive(false);
                }
            }
        }
    }

    private void SetPhoto(Texture texture)
    {
        if (m_photo != null)
        {
            if (texture != null)
            {
                m_photo.texture = texture;
            }
            else if (m_nearCar != null && m_nearCar.View != null)
            {
                SpriteHelper.SetPhoto(m_photo, "car_previews/" + m_nearCar.View.CarModelId);
            }
        }
    }


    private float GetDistance(BaseCar car)
    {
        PlayerCar playerCar = RRApplication.Instance.Game.PlayerCar;
        return Mathf.Abs(playerCar.Evaluator.DistanceInMeters(playerCar.CurrentTravelled) - car.Evaluator.DistanceInMeters(car.CurrentTravelled));
    }

    private BaseCar GetNearCar()
    {
        if (RRApplication.Instance == null)
        {
            return null;
        }
        PlayerCar playerCar = RRApplication.Instance.Game.PlayerCar;
        if (playerCar != null)
        {
            if (StaticData.RaceType == RaceType.Endless)
            {
                EnemyCar nearCar = null;
                // Endless mode keeps the closest car whose progress percent is strictly ahead of
                // the player's. An offset must fall in (0, 1): a car at 0.42 against a player at
                // 0.40 gives 0.02, and the smallest offset wins.
                float min = 1f;
                float offset = 0;

                List<EnemyCar> cars = RRApplication.Instance.EnemyCars.EnemyCars;
                for (int i = 0; i < cars.Count; ++i)
                {
                    offset = cars[i].Evaluator.CurrentPercent - playerCar.Evaluator.CurrentPercent;
                    if (offset >0 && offset < min)
                    {
                        min = offset;
                        nearCar = cars[i];
                    }
                }
                return nearCar;
            }
            else
            {
                // Other modes return the car one race position ahead. A position of 0 or below
                // yields null, as does a missing player car.
                var playerIndex = playerCar.RacePosition;
                if (playerIndex > 0)
                {
                    return RRApplication.Instance.Game.GetCarAtPosition(playerIndex - 1);
                }
            }
        }
        return null;
    }
}
