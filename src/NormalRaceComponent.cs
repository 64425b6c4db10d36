/*
 * Initialize must run first: it stores the owner and hooks the toggle listener. SetupRace then
 * binds the race and its localized name. ToggleRace puts the toggle in the group and switches it
 * on, which reaches OnToggleChanged and reports the race to the owner.
 */
using com.branevia.retroracers.model.item.game.race;
using Branevia.HorizonChase.UINavigation.UIAction;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Race card of a normal city on the race selection screen: a toggle in the owner's toggle group
/// showing the race name; switching it on selects the race.
/// </summary>
public class NormalRaceComponent : RaceComponent
{
    [SerializeField]
    protected RectTransform m_raceButton;

    [SerializeField]
    protected UINavControl m_navControl;

    [SerializeField]
    protected Toggle m_toggle;

    [SerializeField]
    protected Text m_raceName;

    [SerializeField]
    protected RaceComponent.FacebookInformation m_facebookInfo;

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
        get { return m_navControl; }
    }

    protected override RectTransform RaceButton
    {
        get { return m_raceButton; }
    }

    public override void Initialize(RaceSelectionComponent p_owner)
    {
        m_owner = p_owner;
        // Each Initialize call adds another listener, so a second call makes every switch-on
        // report the race twice.
        m_toggle.onValueChanged.AddListener(OnToggleChanged);
    }

    public override void SetupRace(Race p_race)
    {
        m_race = p_race;
        // ItemName is used as a localization key.
        m_raceName.text = TextLocalization.Localize(p_race.ItemName);
    }

    public override void ToggleRace(ToggleGroup p_group)
    {
        m_toggle.group = p_group;
        // Unity's Toggle only raises onValueChanged when the value actually changes. A card that
        // is already on does not report its race again.
        m_toggle.isOn = true;
    }

    private void OnToggleChanged(bool p_isOn)
    {
        // Switching off, for example when another toggle in the group takes over, reports nothing.
        // A card with no race bound is ignored.
        if (p_isOn && m_race != null)
        {
            m_owner.OnSelectRace(m_race);
        }
    }
}
