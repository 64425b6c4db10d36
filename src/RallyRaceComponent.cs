using System.Collections.Generic;
using com.branevia.retroracers.model.item.game.race;
using UnityEngine;

/// <summary>
/// Base of the rally race tiles; they are set up by RallyRaceSelectionView, not by a
/// RaceSelectionComponent.
/// </summary>
public abstract class RallyRaceComponent : RaceComponent
{
    [SerializeField]
    protected RaceComponent.FacebookInformation m_facebookInfo;

    [SerializeField]
    protected RectTransform m_raceButton;

    protected override RaceComponent.FacebookInformation FacebookInfo
    {
        get { return m_facebookInfo; }
    }

    protected override RectTransform RaceButton
    {
        get { return m_raceButton; }
    }

    /// <summary>
    /// A rally tile takes no part in a RaceSelectionComponent's selection: its owner, rally and race
    /// come from RallyRaceSelectionView, so there is nothing to keep from that owner.
    /// </summary>
    public override void Initialize(RaceSelectionComponent p_owner)
    {
    }

    /// <summary>
    /// A race alone cannot set a rally tile up (it needs the rally, the race's place in it and its
    /// result); RallyRaceSelectionView sets the tiles up with all of them.
    /// </summary>
    public override void SetupRace(Race p_race)
    {
    }

    /// <summary>
    /// Adds one more minimap line under the parent, built as SetupTrackRenderer builds it, without
    /// removing the children already there; returns its object.
    /// </summary>
    protected static GameObject AddTrackRenderer(RectTransform p_trackParent, List<Vector3> p_minimapPoints, Texture p_minimapTexture, float p_minimapRotation, float p_raceLength, float p_finishLinePercentage)
    {
        // SetupTrackRenderer clears its parent first, so the line is built under a scratch parent and moved.
        RectTransform scratch = new GameObject("track_scratch").AddComponent<RectTransform>();
        SetupTrackRenderer(scratch, p_minimapPoints, p_minimapTexture, p_minimapRotation, p_raceLength, p_finishLinePercentage);
        Transform line = scratch.GetChild(0);
        line.SetParent(p_trackParent, false);
        line.localPosition = Vector3.zero;
        UnityEngine.Object.Destroy(scratch.gameObject);
        return line.gameObject;
    }
}
