/*
 * Holds the race buttons for one group of tracks and passes a selected race on to the owning
 * RaceSelectionView. Initialize must run first: it collects RaceComponent children, including
 * inactive ones, sorts them by object name, initializes each one and registers their navigation
 * controls. ShowTracks pairs races with buttons by index and shows the group only when the counts
 * match. ToggleRace turns on one race's button through this object's ToggleGroup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using com.branevia.retroracers.model.item.game.race;
using Branevia;
using Branevia.HorizonChase.UINavigation.Context;
using Branevia.HorizonChase.UINavigation.UIAction;

public class RaceSelectionComponent : MonoBehaviour
{
    [SerializeField] private UINavContext m_navContext;

    [SerializeField] private bool m_isTutorial;
    [SerializeField] private bool m_isSpecialEvent;

    private RaceSelectionView m_ownerView;
    private List<RaceComponent> m_raceButtons;
    
    public int NumberOfTracks
    {
        get;
        private set;
    }

    // < Initialization >
    
    public void Initialize(RaceSelectionView p_ownerView)
    {
        // Races in ShowTracks are matched to buttons in this sorted order.
        m_ownerView = p_ownerView;
        
        m_raceButtons = new List<RaceComponent>();
        GetComponentsInChildren(true, m_raceButtons);
        // The sort compares names as strings, so e.g. "Race10" comes before "Race2".
        m_raceButtons.Sort((a, b) => (a.name.CompareTo(b.name)));

        List<UINavControl> list = new List<UINavControl>();
        for (int i = 0; i < m_raceButtons.Count; ++i)
        {
            var raceBtn = m_raceButtons[i];
            raceBtn.Initialize(this);
            list.Add(raceBtn.NavControl);
        }

        m_navContext.SetControls(list);
        
        // -1 for a special event, 0 for a tutorial, otherwise the button count; the special-event
        // flag wins when both flags are set.
        NumberOfTracks = m_isSpecialEvent ? -1 : m_isTutorial ? 0 : m_raceButtons.Count;
    }


    // < Listener >

    public void OnSelectRace(Race p_race)
    {
        m_ownerView.OnSelectRace(p_race);
    }


    // < Logic >

    public void ShowTracks(List<Race> p_raceList)
    {
        // On a count mismatch it logs an error and returns without setting up any button or
        // activating the group.
        if (p_raceList.Count != m_raceButtons.Count)
        {
            HDebug.LogError("[CityTracksView::ShowTracks] Number of races in race list is different to the number of IMapRaceViews found in hierarchy.");
            return;
        }

        for (int i = 0; i < p_raceList.Count; ++i)
        {
            m_raceButtons[i].SetupRace(p_raceList[i]);
        }

        gameObject.SetActive(true);
    }

    public void HideTracks()
    {
        gameObject.SetActive(false);
    }

    public void UntoggleRaces()
    {
        // Inactive toggles are included, so hidden races are cleared as well.
        var toggles = GetComponentsInChildren<Toggle>(true);
        for (int i = 0; i < toggles.Length; ++i)
        {
            toggles[i].isOn = false;
        }
    }

    public void ToggleRace(Race p_race)
    {
        for (int i = 0; i < m_raceButtons.Count; ++i)
        {
            if (m_raceButtons[i].race == p_race)
            {
                RaceComponent raceComponent = m_raceButtons[i];
                // Only a ToggleGroup on this object itself is used; if there is none, the matching
                // race is not toggled.
                ToggleGroup[] groups = GetComponentsInChildren<ToggleGroup>(true);
                for (int j = 0; j < groups.Length; ++j)
                {
                    if (groups[j].gameObject == this.gameObject)
                    {
                        raceComponent.ToggleRace(groups[j]);
                        break;
                    }
                }
                break;
            }
        }
    }
}
