/*
 * Drives the race minimap. Once the track spline finishes baking, it builds the track and a shared
 * first-place marker in MinimapView. Then, each frame, it places every registered car marker along
 * the track by its evaluator's progress. The race leader, unless it is the player, is drawn with
 * the first-place marker instead of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinimapController : BaseController
{
	protected override string m_path { get { return "HUD/minimap/minimap_anchor/minimap_render"; } }
	protected MinimapView m_view { get { return base.m_view as MinimapView; } }
	private bool m_initialized;
	private Transform m_firstPlaceMinimapCar;
	private List<EvaluatorCarPair> m_evaluators;

	public List<EvaluatorCarPair> EvaluatorCarPairs { get { return m_evaluators; } }
	public Transform FirstPlaceMinimapCar { get { return m_firstPlaceMinimapCar; } }

	private void Awake()
	{
		m_evaluators = new List<EvaluatorCarPair>();
	}

	protected override void Start()
	{
		// Nothing is drawn until the bake event arrives.
		RRApplication.Instance.Spline.onCurveFinishedBaking += OnCurveFinishedBaking;
	}

	private void OnCurveFinishedBaking( BakedCurve p_curve )
	{
        if (m_view != null)
        {
            // The first-place marker must exist before SetTrackFromSpline, because that call's
            // scaling step resizes it.
            m_firstPlaceMinimapCar = m_view.CreateMinimapCar(RRApplication.Instance.Resources.MinimapPrefabs.FirstPlacePrefab);
            m_view.SetTrackFromSpline(RRApplication.Instance.Spline.SplineObject);
            m_view.HideMinimapCar(m_firstPlaceMinimapCar);
            // Set only when a view exists, so without one Update stays idle.
            m_initialized = true;
        }
	}

	public void RegisterEvaluator( ICurveEvaluator p_evaluator, GameObject p_minimapModel, bool p_isPlayer = false )
	{
		// Registering the same evaluator a second time is ignored.
		if( !ContainsEvaluator( p_evaluator ) )
		{
			EvaluatorCarPair newPair;
			newPair.Evaluator = p_evaluator;
			newPair.MinimapCar = m_view.CreateMinimapCar( p_minimapModel);
			newPair.IsPlayer = p_isPlayer;
			m_evaluators.Add( newPair );
		}
	}

	public void Update()
	{
		if( m_initialized )
		{
			UpdateAllMinimapPositions();
		}
	}

	private void UpdateAllMinimapPositions()
	{
		// Hidden each frame, and moved back into view only if the loop hands it the leader.
		m_view.HideMinimapCar( m_firstPlaceMinimapCar );
		ICurveEvaluator p_firstPlaceEvaluator = RRApplication.Instance.Game.GetCarAtPosition(0).Evaluator;

		for( int i = 0; i < m_evaluators.Count; i++ )
		{
			EvaluatorCarPair currentPair = m_evaluators[i];
            float currentPercent = currentPair.Evaluator.GetCurrentPercent();
            // Progress below zero wraps into the 0–1 range: -0.1 becomes 0.9.
            if (currentPercent < 0){
                currentPercent = 1 + currentPercent;
            }
			Transform minimapCar = currentPair.MinimapCar;

            // The leader's own marker is parked at the hiding position and the shared marker moves
            // instead; the player's marker is never swapped.
            if (p_firstPlaceEvaluator == currentPair.Evaluator && !currentPair.IsPlayer)
			{
				minimapCar = m_firstPlaceMinimapCar;
				m_view.HideMinimapCar( currentPair.MinimapCar );
			}

            m_view.InterpolatePositionAndRotate( minimapCar, currentPercent );
		}
	}

	private bool ContainsEvaluator( ICurveEvaluator p_evaluator )
	{
		for( int i = 0; i < m_evaluators.Count; i++ )
		{
			if( m_evaluators[i].Evaluator == p_evaluator )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Copied on assignment, but its fields are references, so the stored Transform is the same one
	/// that gets moved.
	/// </summary>
	public struct EvaluatorCarPair
	{
		public ICurveEvaluator Evaluator;
		public Transform MinimapCar;
		public bool IsPlayer;
	}
}
