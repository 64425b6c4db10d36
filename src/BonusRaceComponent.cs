/*
 * Fills a bonus-race card for one race. Initialize stores the owning selection component, and
 * SetupRace then uses it. SetupRace reports the race to that owner as selected, then reads the
 * player's record of the race and the race's cached UI data. From these it sets the new-race flag,
 * the weather icons, the laps and distance, the best result, the prize car image, the minimap and
 * the Facebook leaderboard.
 */
using System;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.game.race.ui;
using com.branevia.retroracers.model.item.player.race;
using Branevia.HorizonChase.UINavigation.UIAction;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Race card of a bonus city: one race with its conditions, laps, best result, prize car and
/// minimap.
/// </summary>
public class BonusRaceComponent : RaceComponent
{
    /// <summary>
    /// Groups the card's inspector-set references, so each card variant can lay them out
    /// differently.
    /// </summary>
    [Serializable]
    protected class BonusRaceInformation
    {
        public RectTransform Parent;
        public RectTransform NewRaceFlag;
        public RectTransform TrackParent;
        public UINavControl NavControl;
        public RaceComponent.ConditionIcons Conditions;
        public RaceComponent.RaceInformation RaceInfo;
        public RaceComponent.BestInformation BestResultInfo;
    }

    [SerializeField]
    protected BonusRaceInformation m_info;

    [SerializeField]
    protected RaceComponent.FacebookInformation m_facebookInfo;

    [SerializeField]
    protected RawImage m_carImage;

    [SerializeField]
    protected Texture m_minimapTexture;

    /// <summary>
    /// Set only by Initialize; SetupRace dereferences it at once, so Initialize must run first.
    /// </summary>
    protected RaceSelectionComponent m_owner;
    protected Race m_race;

    protected override RaceComponent.FacebookInformation FacebookInfo
    {
        get { return m_facebookInfo; }
    }

    public override Race race
    {
        get { return m_race; }
    }

    public override UINavControl NavControl
    {
        get { return m_info.NavControl; }
    }

    protected override RectTransform RaceButton
    {
        get { return m_info.Parent; }
    }

    public override void Initialize(RaceSelectionComponent p_owner)
    {
        m_owner = p_owner;
    }

    /// <summary>
    /// Fills the card as the special-event card does; the prize car is the race's bonus award car.
    /// </summary>
    public override void SetupRace(Race p_race)
    {
        m_race = p_race;
        m_owner.OnSelectRace(p_race);

        PlayerRace pRace = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(p_race.ItemId);
        RaceUIData data = RRMap.GetCachedUIData(p_race.ItemId);
        // The flag shows when there is no record yet or the stored best position is still 0.
        m_info.NewRaceFlag.gameObject.SetActive(pRace == null || pRace.BestPosition == 0);
        m_info.Conditions.SetConditions(HCacheManager.Instance.GetWeather(data.EnvironmentAnimation));
        m_info.RaceInfo.SetRaceInformation(p_race.NumberOfLaps, p_race.RaceDistance);
        // Without a record, the best-result fields are not touched and keep whatever they showed
        // before.
        if (pRace != null)
        {
            m_info.BestResultInfo.SetBestInformation(pRace.BestPosition, pRace.BestTime);
        }

        // The race's item id becomes a race id and then its bonus award car id; an id of 0 or less
        // hides the car image.
        int carId = RaceManager.instance.GetBonusAwardCarID(RaceManager.instance.GetIDByName(p_race.ItemId));
        m_carImage.gameObject.SetActive(carId > 0);
        if (carId > 0)
        {
            m_carImage.texture = SpriteHelper.GetCarSprite(carId);
        }

        RaceComponent.SetupTrackRenderer(m_info.TrackParent, p_race.MinimapPoints, m_minimapTexture, p_race.MinimapRotation, p_race.RaceDistance, p_race.FinishLinePercentage);
        SetupFacebookLeaderboard();
    }
}
