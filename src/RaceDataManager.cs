/*
 * Turns a moving window over the race spline into track events. HandleTrackPositionChange receives
 * each new start and end percentage, initializes once, and on every later call dispatches the
 * props and texture changes whose positions have entered the window. Regular races walk
 * Data.PropData and Data.TextureInfos with cursors that wrap to the start. Endless races pull laps
 * from an EndlessLapMaintainer and add cursors for other props, group spawners, trigger groups, a
 * boss car, dropped boxes and dynamic props, rewinding their cursors when a lap rolls over. Props
 * go to RRApplication.Instance.Track.ActivateProp with a TrackPercentage relative to the window,
 * and texture changes go out through OnInitializeTexture and OnTextureChange. Data must be
 * assigned before Awake, because the endless maintainers are only created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.branevia.retroracers.model.item.game.race;

public class RaceDataManager : MonoBehaviour
{
    public RaceData Data;

    /// <summary>
    /// Raised once at initialization with the texture the window starts on and a transition texture
    /// built from its lane count on both sides.
    /// </summary>
    public Action<SplineTextureInfo, Texture> OnInitializeTexture;
    /// <summary>
    /// Raised when a later texture's start enters the window, with the transition texture for the
    /// lane change from the previous texture.
    /// </summary>
    public Action<SplineTextureInfo, Texture> OnTextureChange;

    #region Controle da pista
    /// <summary>
    /// Tamanho inicial da pista
    /// </summary>
    public float RaceStartingPosition
    {
        get;
        private set;
    }

    /// <summary>
    /// Window from the latest accepted call: the end is compared to skip repeated windows, and
    /// GetTextureInfoForPercentage rejects percentages outside the window.
    /// </summary>
    private float m_currentStartPercent;
    private float m_currentEndPercent;

    private bool m_trackInitialized;

    /// <summary>
    /// Next prop to dispatch; regular races wrap it to 0, while endless races leave it at the lap's
    /// prop count until the lap rolls over.
    /// </summary>
    private int m_nextPropIndex;
    /// <summary>
    /// Set once every prop has gone out in a single pass, so HandleTrackUpdate does not send the
    /// same props again while they stay in the window.
    /// </summary>
    private bool m_allPropsDispatched;
    /// <summary>
    /// Next texture whose start is awaited.
    /// </summary>
    private int m_nextTextureIndex;

    /// <summary>
    /// Texture most recently started; its lane count forms the other side of the next transition
    /// texture.
    /// </summary>
    private SplineTextureInfo m_lastTextureInfo;
    /// <summary>
    /// Textures the window touches, in the order they started.
    /// </summary>
    private List<SplineTextureInfo> m_activeTextureInfos;

    /// <summary>
    /// Stays false on a regular track with one texture, and during the prop-only pass that
    /// initialization runs before texture state is ready.
    /// </summary>
    private bool m_shouldCheckForTextureTransitions;

    #region endless
    public EndlessLapMaintainer lapMaintainer
    {
        get
        {
            return _lapMaintainer;
        }
    }

    /// <summary>
    /// Shifted travelled percentage at which each environment fade last fired, passed back to
    /// CheckFadeToNextBaker as the previous value.
    /// </summary>
    private float _lastBackgroundTravelledPercent;
    private float _lastEnvironmentTravelledPercent;
    private float _lastLightFadeTravelledPercnet;

    private EndlessLapMaintainer _lapMaintainer;
    /// <summary>
    /// Cursors into the current lap's other props, group spawners and other spawners, rewound
    /// together with the prop and texture cursors at each lap rollover.
    /// </summary>
    private int _nextOtherPropIndex;
    private int _nextGroupSpawnerIndex;
    private int _nextOtherSpawnerIndex;
    /// <summary>
    /// Spawners whose groups are still emitting props; each emits at most one prop per update and
    /// leaves the list after its last.
    /// </summary>
    private List<EndlessGroupSpawnerMaintainer> _groupMaintainer;
    #endregion
    #endregion

    #region Lifetime events
    private void Awake()
    {
        m_activeTextureInfos = new List<SplineTextureInfo>(2);

        if (Data != null)
        {
            // Regular races take environment and background from Data now; endless races switch
            // them per lap in HandleTrackPositionChange, so here they only create the lap and
            // spawner maintainers.
            if (StaticData.RaceType != RaceType.Endless)
            {
                RRApplication.Instance.Environment.SetAnimation(Data.EnvironmentAnimation);
                RRApplication.Instance.Environment.SetBackground(Data.DayTexture, Data.NightTexture, Data.AlphaTexture);
                // A timed gift that is due rides the track of a career race.
                if (StaticData.RaceType == RaceType.Normal && RandomGiftManager.Instance.GetCurrentGift() != null)
                {
                    RandomGiftManager.Instance.InsertGift(Data.PropData);
                }
            }else{
                _lapMaintainer = new EndlessLapMaintainer();
                _groupMaintainer = new List<EndlessGroupSpawnerMaintainer>();
            }
        }
    }

    private void Start()
    {
        // Start runs after Awake and reads Data unguarded, so Data must not be null by now.
        RaceStartingPosition = Data.FinishLinePercentage;
    }
    #endregion

    public void HandleTrackPositionChange(float p_startPercent, float p_endPercent)
    {
        // A call whose nonzero end equals the last end changes nothing; an end of 0 always goes
        // through.
        if (p_endPercent != 0 && p_endPercent == m_currentEndPercent)
        {
            return;
        }

        m_currentStartPercent = p_startPercent;
        m_currentEndPercent = p_endPercent;


        // The first accepted call initializes, and every later one updates.
        if (!m_trackInitialized)
        {
            if(StaticData.RaceType == RaceType.Endless)
            {
                // For endless setup, the first lap's textures and props replace those in Data, and
                // background and environment switch to the next lap before initialization.
                HRaceDataManager.instance.GetFirstLap(_lapMaintainer);
                Data.TextureInfos = _lapMaintainer.currentLap.TextureInfos;
                Data.PropData = _lapMaintainer.currentLap.PropData;
                RRApplication.Instance.Environment.ChangeBackground(_lapMaintainer.nextLap);
                RRApplication.Instance.Environment.ChangeEnvironment(_lapMaintainer.nextLap);
                HandleEndlessTrackInitialization(p_startPercent, p_endPercent);
            }else{
                HandleTrackInitialization(p_startPercent, p_endPercent);
            }
        }
        else
        {
            if(StaticData.RaceType == RaceType.Endless)
            {
                // With currentLapCount 2, a travelled value of 2.15 passes 2.1 and rolls the lap
                // over, while 2.05 keeps updating.
                float travelledPercentage = HRaceDataManager.instance.baker.GetRealTravelledPercentage(p_startPercent);
                _ChangeEnvironment(travelledPercentage);
                if (travelledPercentage > _lapMaintainer.currentLapCount + 0.1f)
                {
                    // Each cursor drops by the size of the lap being left, so a prop cursor at 25
                    // after a 25-prop lap becomes 0. The clamps keep a cursor that had not reached
                    // the end from going negative.
                    m_nextTextureIndex -= _lapMaintainer.currentLap.TextureInfos.Count;
                    m_nextPropIndex -= _lapMaintainer.currentLap.PropData.Count;
                    _nextOtherPropIndex -= _lapMaintainer.currentLap.OtherPropData.Count;
                    _nextGroupSpawnerIndex -= _lapMaintainer.currentLap.GroupSpawner.Count;
                    _nextOtherSpawnerIndex -= _lapMaintainer.currentLap.OtherSpawner.Count;

                    if(m_nextTextureIndex < 0){m_nextTextureIndex = 0;}
                    if(m_nextPropIndex < 0){m_nextPropIndex = 0;}
                    if (_nextOtherPropIndex < 0) {_nextOtherPropIndex = 0;}
                    if (_nextGroupSpawnerIndex < 0) {_nextGroupSpawnerIndex = 0;}
                    if (_nextOtherSpawnerIndex < 0) {_nextOtherSpawnerIndex = 0;}
                    // Nothing is dispatched on the call that rolls the lap over; the next call
                    // resumes with the new lap.
                    HRaceDataManager.instance.GetNextLap(_lapMaintainer);
                }
                else
                {
                    HandleEndlessTrackUpdate(p_startPercent, p_endPercent);
                }
            }else{
                HandleTrackUpdate(p_startPercent, p_endPercent);
            }
        }
    }

    /// <summary>
    /// Runs three independent fades: background, environment animation and light. Each is tested
    /// against the travelled percentage shifted back by the next lap's own offset, so each starts
    /// at its own point. DoFadeLight then advances the light fade on every call.
    /// </summary>
    private void _ChangeEnvironment(float travelledPercentage)
    {
        if(HRaceDataManager.instance.baker.CheckFadeToNextBaker(travelledPercentage - _lapMaintainer.nextLap.BackgroundPercentOffset, _lastBackgroundTravelledPercent))
        {
            _lastBackgroundTravelledPercent = travelledPercentage - _lapMaintainer.nextLap.BackgroundPercentOffset;
            RRApplication.Instance.Environment.ChangeBackground(_lapMaintainer.nextLap);
        }

        if (HRaceDataManager.instance.baker.CheckFadeToNextBaker(travelledPercentage - _lapMaintainer.nextLap.AnimationPercentOffset, _lastEnvironmentTravelledPercent))
        {
            _lastEnvironmentTravelledPercent = travelledPercentage - _lapMaintainer.nextLap.AnimationPercentOffset;
            RRApplication.Instance.Environment.ChangeEnvironment(_lapMaintainer.nextLap);
        }

        if(HRaceDataManager.instance.baker.CheckFadeToNextBaker(travelledPercentage - _lapMaintainer.nextLap.LightFadePercentOffset, _lastLightFadeTravelledPercnet))
        {
            _lastLightFadeTravelledPercnet = travelledPercentage - _lapMaintainer.nextLap.LightFadePercentOffset;
            RRApplication.Instance.Environment.StartFadeLight(_lapMaintainer.nextLap, travelledPercentage);
        }

        RRApplication.Instance.Environment.DoFadeLight(travelledPercentage);
    }

    /// <summary>
    /// With zero or one texture this reads index 0, so an empty list throws; otherwise it finds the
    /// segment holding the finish line.
    /// </summary>
    public int GetStartingNumberOfLanes()
    {
        if (Data.TextureInfos.Count <= 1)
        {
            return Data.TextureInfos[0].TrackInfo.NumberOfLanes;
        }
        else
        {
            int index = GetStartTextureInfoIndex(Data.FinishLinePercentage, Data.FinishLinePercentage + 0.08f);
            return Data.TextureInfos[index].TrackInfo.NumberOfLanes;
        }
    }

    /// <summary>
    /// Returns 0 when there are no textures.
    /// </summary>
    public int GetMaxNumberOfLanes()
    {
        int maxLane = 0;
        for (int i = 0; i < Data.TextureInfos.Count; i++)
        {
            SplineTextureInfo cur = Data.TextureInfos[i];
            if (cur.TrackInfo.NumberOfLanes > maxLane)
            {
                maxLane = cur.TrackInfo.NumberOfLanes;
            }
        }
        return maxLane;
    }

    /// <summary>
    /// Starts from 10, so with no textures, or all at 10 or more, the result is 9. Otherwise it is
    /// one less than the smallest lane count: lanes 3, 4 and 2 give 1.
    /// </summary>
    public int GetMinNumberOfLanes()
    {
        int minLane = 10;
        for (int i = 0; i < Data.TextureInfos.Count; i++)
        {
            SplineTextureInfo cur = Data.TextureInfos[i];
            if (cur.TrackInfo.NumberOfLanes < minLane)
            {
                minLane = cur.TrackInfo.NumberOfLanes;
            }
        }
        return minLane - 1;
    }

    /// <summary>
    /// Returns the first i whose span from texture i to texture i+1 contains p_start. When none
    /// does, the last index is returned, since that texture covers the stretch after it.
    /// </summary>
    private int GetStartTextureInfoIndex(float p_start, float p_end)
    {
        for (int i = 0; i < Data.TextureInfos.Count - 1; i++)
        {
            if (PercentageUtils.IsInBetween(p_start, Data.TextureInfos[i].SplinePosition, Data.TextureInfos[i + 1].SplinePosition))
            {
                return i;
            }
        }
        return Data.TextureInfos.Count - 1;
    }

    private void HandleEndlessTrackInitialization(float p_startPercent, float p_endPercent)
    {
        // determinar próximo objeto estático
        float minDistance = float.PositiveInfinity;
        // Picks the in-window prop nearest the window start; with no prop in the window, the
        // cursor keeps its prior value.
        for (int i = 0; i < _lapMaintainer.currentLap.PropData.Count; i++)
        {
            float percentage = _lapMaintainer.GetPropDataPercentage(i);
            float curDistance = Mathf.Min(Mathf.Abs(percentage - p_startPercent), Mathf.Abs(percentage - p_startPercent + 1));
            if (curDistance < minDistance && _IsEndlessInBetween(percentage, p_startPercent, p_endPercent))
            {
                minDistance = curDistance;
                m_nextPropIndex = i;
            }
        }
        
        // These cursors start at the current lap's counts, the exact values that the rollover in
        // HandleTrackPositionChange subtracts back to 0. This holds these lists back until the
        // first rollover.
        _nextOtherPropIndex = _lapMaintainer.currentLap.OtherPropData.Count;
        _nextGroupSpawnerIndex = _lapMaintainer.currentLap.GroupSpawner.Count;
        _nextOtherSpawnerIndex = _lapMaintainer.currentLap.OtherSpawner.Count;

        // Texture checks are still off on this first pass, so only props go out.
        HandleEndlessTrackUpdate(p_startPercent, p_endPercent);

        // determinar textura inicial
        int index = _lapMaintainer.currentLap.TextureInfos.Count - 1;
        // Starts on the lap's last texture. The texture cursor at the lap's texture count stays
        // held back until rollover subtracts that count and restarts it at 0.
        int lanes = _lapMaintainer.currentLap.TextureInfos[index].TrackInfo.NumberOfLanes;
        SplineTextureInfo textureInfo = _lapMaintainer.currentLap.TextureInfos[index];
        OnInitializeTexture.SafeCall(textureInfo, Data.GetTransitionTexture(lanes, lanes));
        m_activeTextureInfos.Add(textureInfo);
        m_lastTextureInfo = textureInfo;
        m_nextTextureIndex = index+1;

        m_shouldCheckForTextureTransitions = true;

        m_trackInitialized = true;
    }

    private void HandleTrackInitialization(float p_startPercent, float p_endPercent)
    {
        // determinar próximo objeto estático
        float minDistance = float.PositiveInfinity;
        // The second distance term measures one loop back: with the start at 0.98, a prop at 0.02
        // counts as 0.04 away rather than 0.96.
        for (int i = 0; i < Data.PropData.Count; i++)
        {
            float percentage = Data.PropData[i].SplinePercentage;
            float curDistance = Mathf.Min(Mathf.Abs(percentage - p_startPercent), Mathf.Abs(percentage - p_startPercent + 1));
            if (curDistance < minDistance && PercentageUtils.IsInBetween(percentage, p_startPercent, p_endPercent))
            {
                minDistance = curDistance;
                m_nextPropIndex = i;
            }
        }

        // As in the endless setup, this first pass sends only props, since texture checks are
        // still off.
        HandleTrackUpdate(p_startPercent, p_endPercent);

        // determinar textura inicial

        int index = 0;
        int lanes = Data.TextureInfos[index].TrackInfo.NumberOfLanes;

        // A single texture never changes, so transition checks stay off and HandleTrackUpdate
        // skips textures from now on.
        if (Data.TextureInfos.Count <= 1)
        {
            m_shouldCheckForTextureTransitions = false;
            SplineTextureInfo textureInfo = Data.TextureInfos[index];
            OnInitializeTexture.SafeCall(textureInfo, Data.GetTransitionTexture(lanes, lanes));
            m_activeTextureInfos.Add(textureInfo);
        }
        else
        {
            // Starts on the segment holding the window start and points the cursor at the
            // following texture, wrapping from the last to the first.
            index = GetStartTextureInfoIndex(p_startPercent, p_endPercent);
            lanes = Data.TextureInfos[index].TrackInfo.NumberOfLanes;

            OnInitializeTexture.SafeCall(Data.TextureInfos[index], Data.GetTransitionTexture(lanes, lanes));
            m_lastTextureInfo = Data.TextureInfos[index];
            m_nextTextureIndex = GetNextIndex(Data.TextureInfos, index);

            float textureStart = Data.TextureInfos[m_nextTextureIndex].SplinePosition;
            // If the next texture already starts inside the first window, its transition fires at
            // once. The track's transition offset is set to the part of the window past that
            // start: a start at relative 0.25 gives 0.75. The cursor then moves one further.
            if (PercentageUtils.IsInBetween(textureStart, p_startPercent, p_endPercent))
            {
                Texture transitionTexture = Data.GetTransitionTexture(Data.TextureInfos[index].TrackInfo.NumberOfLanes, Data.TextureInfos[m_nextTextureIndex].TrackInfo.NumberOfLanes);
                OnTextureChange.SafeCall(Data.TextureInfos[m_nextTextureIndex], transitionTexture);

                float textureTransitionPercentage = 1 - PercentageUtils.GetRelativePercentage(textureStart, p_startPercent, p_endPercent);
                RRApplication.Instance.Track.SetTransitionOffsetPercentage(textureTransitionPercentage);

                m_lastTextureInfo = Data.TextureInfos[m_nextTextureIndex];
                m_nextTextureIndex = GetNextIndex(Data.TextureInfos, m_nextTextureIndex);

                m_activeTextureInfos.Add(m_lastTextureInfo);
            }

            m_shouldCheckForTextureTransitions = true;
        }
        
        m_trackInitialized = true;
    }

    /// <summary>
    /// Handles a regular track once per window change after initialization, dispatching props first
    /// and then at most one texture start.
    /// </summary>
    private void HandleTrackUpdate(float p_startPercent, float p_endPercent)
    {
        // Throws on an empty PropData list. The cursor wraps to 0 after the last prop, following
        // the looping track. With every prop inside the window the cursor comes back to one
        // already dispatched, which waits until it has left the window.
        PropData nextProp = Data.PropData[m_nextPropIndex];
        int dispatchedProps = 0;
        m_allPropsDispatched = m_allPropsDispatched && PercentageUtils.IsInBetween(nextProp.SplinePercentage, p_startPercent, p_endPercent);
        while (!m_allPropsDispatched && PercentageUtils.IsInBetween(nextProp.SplinePercentage, p_startPercent, p_endPercent))
        {
            // Counting dispatches within this call ends the loop after one full pass: with three
            // props all in the window, props 0, 1 and 2 go out, the count reaches 3, and the flag
            // stops a second round.
            m_allPropsDispatched = ++dispatchedProps == Data.PropData.Count;
            nextProp.PropIndex = m_nextPropIndex;
            DispatchPropActivation(nextProp, p_startPercent, p_endPercent);

            // acabou o array de static objects
            if (++m_nextPropIndex >= Data.PropData.Count)
            {
                m_nextPropIndex = 0;
            }

            nextProp = Data.PropData[m_nextPropIndex];
        }

        if (!m_shouldCheckForTextureTransitions)
        {
            return;
        }

        SplineTextureInfo nextTex = Data.TextureInfos[m_nextTextureIndex];
        // Its TrackPosition is where its start falls in the window, and the transition texture is
        // picked from its lane count and the previous texture's.
        if (PercentageUtils.IsInBetween(nextTex.SplinePosition, p_startPercent, p_endPercent))
        {
            Texture TransitionTexture = Data.GetTransitionTexture(nextTex.TrackInfo.NumberOfLanes, m_lastTextureInfo.TrackInfo.NumberOfLanes);
            nextTex.TrackPosition = PercentageUtils.GetRelativePercentage(nextTex.SplinePosition, p_startPercent, p_endPercent);
            OnTextureChange.SafeCall(nextTex, TransitionTexture);
            m_lastTextureInfo = nextTex;
            m_activeTextureInfos.Add(m_lastTextureInfo);
            m_nextTextureIndex = GetNextIndex(Data.TextureInfos, m_nextTextureIndex);
        }
        // Once the second active texture starts at or behind the window start, the first has left
        // the window and is dropped; at most one is dropped per call.
        if (m_activeTextureInfos.Count > 1)
        {
            if (m_activeTextureInfos[1].SplinePosition <= p_startPercent)
            {
                m_activeTextureInfos.RemoveAt(0);
            }
        }

    }

    /// <summary>
    /// Runs once per window change on endless tracks. Regular props may go out several per call,
    /// but other props, each spawner list and each running group emit at most one per call. Cursors
    /// stop at the end of the current lap's lists instead of wrapping.
    /// </summary>
    private void HandleEndlessTrackUpdate(float p_startPercent, float p_endPercent)
    {
        int propCount = _lapMaintainer.GetCurrentPropCount();
        if(m_nextPropIndex >= 0 && m_nextPropIndex < propCount)
        {
            PropData nextProp = _lapMaintainer.GetPropData(m_nextPropIndex);
            float propDataPercentage = _lapMaintainer.GetPropDataPercentage(m_nextPropIndex);

            // Unlike the regular loop there is no wrap: reaching the lap's prop count breaks out
            // and leaves the cursor there until rollover.
            while (_IsEndlessInBetween(propDataPercentage, p_startPercent, p_endPercent))
            {
                nextProp.PropIndex = m_nextPropIndex;
                DispatchEndlessPropActivation(nextProp, propDataPercentage, p_startPercent, p_endPercent, PropProperty.Default);

                // acabou o array de static objects
                m_nextPropIndex++;
                if (m_nextPropIndex < propCount)
                {
                    nextProp = _lapMaintainer.GetPropData(m_nextPropIndex);
                    propDataPercentage = _lapMaintainer.GetPropDataPercentage(m_nextPropIndex);
                }else{
                    break;
                }
            }
        }

        if(_nextOtherPropIndex >= 0 && _nextOtherPropIndex < _lapMaintainer.GetCurrentOtherPropCount())
        {
            PropData curOtherProp = _lapMaintainer.GetOtherPropData(_nextOtherPropIndex);
            float curOtherPropPercentage = _lapMaintainer.GetOtherPropDataPercentage(_nextOtherPropIndex);
            // While a trigger group is running, an in-window other prop is skipped but its cursor
            // still advances, so it is never dispatched later.
            if (_IsEndlessInBetween(curOtherPropPercentage, p_startPercent, p_endPercent))
            {
                if(HRaceDataManager.instance.triggerGroupMaintainer.group == null)
                {
                    DispatchEndlessPropActivation(curOtherProp, curOtherPropPercentage, p_startPercent, p_endPercent, PropProperty.Default);    
                }
                _nextOtherPropIndex++;
            }
        }

        EndlessGroupSpawnerMaintainer spawn = null;
        if (_nextGroupSpawnerIndex >= 0 && _nextGroupSpawnerIndex < _lapMaintainer.GetCurrentGroupSpawnerCount())
        {
            EndlessPropGroupSpawner spawner = _lapMaintainer.GetGroupSpawner(_nextGroupSpawnerIndex);
            float spawnerPercentage = _lapMaintainer.GetGroupSpawnerPercentage(_nextGroupSpawnerIndex);
            // A spawner in the window becomes a maintainer that emits its group's props from this
            // call on, placed relative to the spawner's percentage.
            if (_IsEndlessInBetween(spawnerPercentage, p_startPercent, p_endPercent))
            {
                spawn = HRaceDataManager.instance.BuildGroupSpawnerMaintainer(spawner, spawnerPercentage);
                _groupMaintainer.Add(spawn);
                _nextGroupSpawnerIndex++;
            }
        }

        if (_nextOtherSpawnerIndex >= 0 && _nextOtherSpawnerIndex < _lapMaintainer.GetCurrentOtherSpawnerCount())
        {
            EndlessPropGroupSpawner spawner = _lapMaintainer.GetOtherSpawner(_nextOtherSpawnerIndex);
            float spawnerPercentage = _lapMaintainer.GetOtherSpawnerPercentage(_nextOtherSpawnerIndex);
            if (_IsEndlessInBetween(spawnerPercentage, p_startPercent, p_endPercent))
            {
                spawn = HRaceDataManager.instance.BuildGroupSpawnerMaintainer(spawner, spawnerPercentage);
                _groupMaintainer.Add(spawn);
                _nextOtherSpawnerIndex++;
            }
        }

        // Walks backwards so RemoveAt(i) does not shift maintainers still to be visited. Each
        // maintainer checks only its next prop, at the prop's percentage plus the spawner's.
        for (int i = _groupMaintainer.Count-1; i >= 0; i--)
        {
            spawn = _groupMaintainer[i];
            List<EndlessPropData> group = spawn.group.props;
            EndlessPropData eProp = group[spawn.propIndex];
            if (_IsEndlessInBetween(eProp.SplinePercentage + spawn.percentage, p_startPercent, p_endPercent))
            {
                // The index advances before BuildEndlessPropDataToPropData, so the prop at
                // position 0 is built with index 1. A running trigger group suppresses the prop,
                // but the index still moves on.
                spawn.propIndex++;
                if(HRaceDataManager.instance.triggerGroupMaintainer.group == null)
                {
                    PropData curProp = HRaceDataManager.instance.BuildEndlessPropDataToPropData(eProp, spawn.percentage, spawn.group.name, spawn.propIndex);
                    DispatchEndlessPropActivation(curProp, curProp.SplinePercentage, p_startPercent, p_endPercent, PropProperty.Default);
                }
            }

            // A maintainer whose index has reached its group size is finished and removed.
            if (spawn.propIndex >= group.Count)
            {
                _groupMaintainer.RemoveAt(i);
            }
        }

        // The trigger group feeds one prop per call. Its last prop is marked
        // TriggerGroupFinishProp, and clearing the group lets other props and spawned groups
        // dispatch again.
        if(HRaceDataManager.instance.triggerGroupMaintainer.group != null)
        {
            spawn = HRaceDataManager.instance.triggerGroupMaintainer;
            List<EndlessPropData> group = spawn.group.props;
            EndlessPropData eProp = group[spawn.propIndex];
            if (_IsEndlessInBetween(eProp.SplinePercentage + spawn.percentage, p_startPercent, p_endPercent))
            {
                spawn.propIndex++;
                PropData curProp = HRaceDataManager.instance.BuildEndlessPropDataToPropData(eProp, spawn.percentage, spawn.group.name, spawn.propIndex);
                if(spawn.propIndex >= spawn.group.props.Count)
                {
                    DispatchEndlessPropActivation(curProp, curProp.SplinePercentage, p_startPercent, p_endPercent, PropProperty.TriggerGroupFinishProp);    
                    HRaceDataManager.instance.SetTriggerGroup(null);
                }else{
                    DispatchEndlessPropActivation(curProp, curProp.SplinePercentage, p_startPercent, p_endPercent, PropProperty.Default);
                }
            }
        }

        // The boss car is dispatched once, when its percentage enters the window, and is then
        // cleared.
        if (HRaceDataManager.instance.bossCar != null)
        {
            PropData curProp = HRaceDataManager.instance.bossCar;
            if(_IsEndlessInBetween(curProp.SplinePercentage, p_startPercent, p_endPercent))
            {
                DispatchEndlessPropActivation(curProp, curProp.SplinePercentage, p_startPercent, p_endPercent, PropProperty.Default);
                HRaceDataManager.instance.SetBossCar(null);
            }
        }

        // Only the first dropped box is tested; once it is in the window, every box in the list
        // goes out together and the list is discarded.
        if (HRaceDataManager.instance.dropedBoxes != null && HRaceDataManager.instance.dropedBoxes.Count > 0)
        {
            PropData curProp = HRaceDataManager.instance.dropedBoxes[0];
            if(_IsEndlessInBetween(curProp.SplinePercentage, p_startPercent, p_endPercent))
            {
                DispatchEndlessPropActivation(curProp, curProp.SplinePercentage, p_startPercent, p_endPercent, PropProperty.Default);
                for(int i = 1; i < HRaceDataManager.instance.dropedBoxes.Count; i++)
                {
                    curProp = HRaceDataManager.instance.dropedBoxes[i];
                    DispatchEndlessPropActivation(curProp, curProp.SplinePercentage, p_startPercent, p_endPercent, PropProperty.Default);
                }
                HRaceDataManager.instance.dropedBoxes = null;
            }
        }

        // A dynamic prop is requested each call with the window end and is dispatched only if it
        // lands inside the window.
        PropData dynamicProp = HRaceDataManager.instance.GetDynamicPropRaceData(p_endPercent);
        if(dynamicProp != null && _IsEndlessInBetween(dynamicProp.SplinePercentage, p_startPercent, p_endPercent))
        {
            DispatchEndlessPropActivation(dynamicProp, dynamicProp.SplinePercentage, p_startPercent, p_endPercent, PropProperty.Default);
        }

        if (!m_shouldCheckForTextureTransitions)
        {
            return;
        }

        // A cursor at or past the lap's texture count waits here until rollover rewinds it.
        if(m_nextTextureIndex >= _lapMaintainer.GetCurrentTextureCount())
        {
            return;
        }
        SplineTextureInfo nextTex = _lapMaintainer.GetTextureInfo(m_nextTextureIndex);
        float textureInfoPercentage = _lapMaintainer.GetTextureInfoPercentage(m_nextTextureIndex);
        if(_IsEndlessInBetween(textureInfoPercentage, p_startPercent, p_endPercent))
        {
            // A skipped texture still advances the cursor, so the previous texture stays in use.
            if(!_IsIgnoreEndlessTexture(nextTex))
            {
                Texture TransitionTexture = Data.GetTransitionTexture(nextTex.TrackInfo.NumberOfLanes, m_lastTextureInfo.TrackInfo.NumberOfLanes);
                nextTex.TrackPosition = _GetEndlessRelativeTrackPercentage(textureInfoPercentage, p_startPercent, p_endPercent);
                OnTextureChange.SafeCall(nextTex, TransitionTexture);
                m_lastTextureInfo = nextTex;
                m_activeTextureInfos.Add(m_lastTextureInfo);   
            }
            m_nextTextureIndex++;
        }

        if (m_activeTextureInfos.Count > 1)
        {
            if (m_activeTextureInfos[1].SplinePosition <= p_startPercent)
            {
                m_activeTextureInfos.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Plain inclusive range with no wrap past 1: 0.95 is not between 0.9 and 0.05.
    /// </summary>
    private bool _IsEndlessInBetween(float p_reference, float p_startingPercentage, float p_endingPercentage)
    {
        return p_reference >= p_startingPercentage && p_reference <= p_endingPercentage;
    }

    /// <summary>
    /// Ignores a texture only when the next lap differs from the current one, asks for this, and
    /// the texture's distance to the lap end fits inside the track's transition offset length. At
    /// position 0.98 on a 1000-long lap the distance is 20, so the texture is ignored when the
    /// offset length is 20 or more.
    /// </summary>
    private bool _IsIgnoreEndlessTexture(SplineTextureInfo texture)
    {
        if(_lapMaintainer.nextLap == _lapMaintainer.currentLap)
        {
            return false;
        }
        
        if(!_lapMaintainer.nextLap.IgnorePreviousLapLastTexture)
        {
            return false;
        }
        
        return (1 - texture.SplinePosition)*_lapMaintainer.currentLap.LapLength <= RRApplication.Instance.Track.TransitionOffsetLength;
    }

    /// <summary>
    /// Returns null when nothing is active or the percentage lies outside the current window.
    /// Otherwise the last active texture starting at or before it wins, falling back to the first:
    /// with starts at 0.2 and 0.35, 0.4 gives the second and 0.3 the first.
    /// </summary>
    public SplineTextureInfo? GetTextureInfoForPercentage(float p_splinePercentage)
    {
        if (m_activeTextureInfos.Count == 0 || !PercentageUtils.IsInBetween(p_splinePercentage, m_currentStartPercent, m_currentEndPercent))
        {
            return null;
        }

        SplineTextureInfo texture = m_activeTextureInfos[0];
        for (int i = 1; i < m_activeTextureInfos.Count; i++)
        {
            SplineTextureInfo info = m_activeTextureInfos[i];
            if (p_splinePercentage >= info.SplinePosition)
            {
                texture = info;
            }
        }

        return texture;
    }

    /// <summary>
    /// Sets TrackPercentage to where the prop falls in the window, then hands it to the track with
    /// the default property.
    /// </summary>
    private void DispatchPropActivation(PropData p_prop, float p_startPercent, float p_endPercent)
    {
        p_prop.TrackPercentage = PercentageUtils.GetRelativePercentage(p_prop.SplinePercentage, p_startPercent, p_endPercent);
        RRApplication.Instance.Track.ActivateProp(p_prop, PropProperty.Default);
    }

    /// <summary>
    /// The percentage comes from the caller rather than the prop, since lap props are placed by the
    /// lap maintainer's percentage.
    /// </summary>
    private void DispatchEndlessPropActivation(PropData p_prop, float percentage, float p_startPercent, float p_endPercent, PropProperty property)
    {
        p_prop.TrackPercentage = _GetEndlessRelativeTrackPercentage(percentage, p_startPercent, p_endPercent);
        RRApplication.Instance.Track.ActivateProp(p_prop, property);
    }
    /// <summary>
    /// Linear position inside the window: 0.45 in a window from 0.4 to 0.5 gives 0.5. Values are
    /// not clamped.
    /// </summary>
    private float _GetEndlessRelativeTrackPercentage(float p_reference, float p_startPercent, float p_endPercent)
    {
        return (p_reference - p_startPercent)/(p_endPercent - p_startPercent);
    }

    /// <summary>
    /// Cyclic successor: in a list of three, index 2 returns 0.
    /// </summary>
    private int GetNextIndex(System.Collections.IList p_list, int p_currentIndex)
    {
        return (p_currentIndex == p_list.Count - 1) ? 0 : p_currentIndex + 1;
    }

    /// <summary>
    /// Later calls that read Data need it assigned again.
    /// </summary>
    internal void Clear()
    {
        Data = null;
    }
}
