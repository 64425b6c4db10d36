using System;
using com.branevia.retroracers.model.item.game.race;
using Branevia.HorizonChase.UINavigation.UIAction;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Race card of a bonus city: one race with its conditions, laps, best result, prize car and
/// minimap.
/// </summary>
public class BonusRaceComponent : RaceComponent
{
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

    public override void SetupRace(Race p_race)
    {
        throw new NotImplementedException();
    }

    protected void SetupFacebookLeaderboard()
    {
        throw new NotImplementedException();
    }
}
