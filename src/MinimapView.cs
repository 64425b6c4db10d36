/*
 * Draws the minimap. It turns the spline's child transforms into a sampled, flattened and closed
 * polyline, sizes the minimap to the track's extent, and moves car markers along the polyline by a
 * 0–1 ratio. SetTrackFromSpline has to run before InterpolatePositionAndRotate, which reads
 * m_points. Its scaling step also resizes the markers held by MinimapController.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinimapView : BaseView
{
	protected MinimapController m_controller { get { return base.m_controller as MinimapController; } }
	private List<Vector3> m_points;
    private int m_scaleId;
    private int m_offsetId;

    private Vector3 m_hidingPosition;

    private void Awake()
    {
        m_points = new List<Vector3>();
        m_scaleId = Shader.PropertyToID("_Scale");
        m_offsetId = Shader.PropertyToID("_Offset");
        // Markers are hidden by moving them to this distant point, not by deactivating them.
        m_hidingPosition = new Vector3(2000, 200f, 200f);
        // Endless races show no minimap.
        if(StaticData.RaceType == RaceType.Endless)
            gameObject.SetActive(false);
    }

    public void HideMinimapCar( Transform p_minimapCar )
	{
        p_minimapCar.position = m_hidingPosition;
	}

	public void SetTrackFromSpline( Transform p_spline )
	{
		Quaternion oldRotation = p_spline.rotation;
		// The spline is rotated -90° about X while positions are read, and z is dropped; the
		// original rotation is restored before scaling.
		p_spline.rotation = Quaternion.Euler( new Vector3( -90f, 0f, 0f ) );
		// The list includes the spline's own transform; the view's transform is removed in case it
		// sits among the children.
		List<Transform> editorPoints = new List<Transform>( p_spline.GetComponentsInChildren<Transform>() );
		editorPoints.Remove( transform );
		m_points = new List<Vector3>();
		Vector3 averagePosition = Vector3.zero;
		int pointsPerArea = 6;
		int pointsCounter = 0;
		for( int i = 0; i < editorPoints.Count; i++ )
		{
			Vector3 editorPoint = editorPoints[i].position;
			editorPoint.z = 0f;
			averagePosition += editorPoint;
			// The post-increment keeps every sixth point, at indices 5, 11, 17 and so on, while
			// all points feed the average. With fewer than six points m_points stays empty when it
			// is indexed below.
			if( pointsCounter++ >= ( pointsPerArea - 1 ) )
			{
				m_points.Add( editorPoint );
				pointsCounter = 0;
			}
		}

		// Repeating the first sample closes the loop, so ratio 1 lands where ratio 0 does.
		m_points.Add( m_points[0] );
		float distanceCounter = 0f;
		Vector3 averageSplinePosition = averagePosition / ( float )( editorPoints.Count );
		for( int i = 0; i < m_points.Count; i++ )
		{
			// Each point is mirrored through the view's position and shifted by the average spline
			// position.
			m_points[i] = transform.position - m_points[i] + averageSplinePosition;
			distanceCounter += Vector3.Distance( m_points[i], ListUtils.GetNext( i, m_points ) );
		}

		gameObject.GetComponent<BakedTrackLineRenderer>().SetPoints( m_points );
		LineRenderer lineRenderer = gameObject.GetComponent<LineRenderer>();
		// The shader offset is the race start position clamped to 0–0.95.
		lineRenderer.material.SetFloat( m_offsetId, Mathf.Clamp( RRApplication.Instance.RaceDataManager.RaceStartingPosition, 0f, .95f ) );
		p_spline.rotation = oldRotation;
		CalculateScale();
	}

	public Transform CreateMinimapCar( GameObject p_prefab )
	{
		GameObject car = Instantiate( p_prefab ) as GameObject;
		car.transform.parent = transform;
		car.layer = LayerMask.NameToLayer( "UI" );
		return car.transform;
	}

	public void InterpolatePositionAndRotate( Transform p_targetTransform, float p_ratio )
	{
		int pointCount = m_points.Count;
		// Example: with 11 points the interval is 0.1 and timeDividend is 10. A ratio of 0.25
		// gives index 2.5, the segment from point 2 to point 3, and a lerp factor of (0.25−0.2)×10
		// = 0.5.
		float intervalPercentage = 1f / ( pointCount - 1 );
		float timeDividend = 1f / intervalPercentage;
		float interpolatedPointIndex = PercentageUtils.NormalizeRatio( p_ratio ) * (pointCount -1) ;
		int pointIndexStart = Mathf.FloorToInt( interpolatedPointIndex );
		int pointIndexEnd = Mathf.CeilToInt( interpolatedPointIndex );

		//Hack para contener el bug.
		if (pointIndexEnd >= pointCount)
            pointIndexEnd = 0;

		Vector3 poseStart = m_points[pointIndexStart];
		Vector3 poseEnd = m_points[pointIndexEnd];

		Vector3 interpolatedPosition = Vector3.Lerp( poseStart , poseEnd, (p_ratio - pointIndexStart * intervalPercentage) * timeDividend );

		// Heading is the direction from the segment start to the interpolated point.
		Vector3 targetDirection = interpolatedPosition - poseStart;
		Vector3 normal = Vector3.Cross( targetDirection, Vector3.right );
		float angle = Vector3.Angle( targetDirection, Vector3.right );

		// Vector3.Angle covers only 0–180. The cross product's z equals -direction.y, so downward
		// headings become 360 minus the angle, which gives a full-turn rotation.
		if( normal.z > 0f )
		{
			angle = 360f - angle;
		}

		Vector3 newEulers = new Vector3( 0f, 0f, angle );
        p_targetTransform.transform.localRotation = Quaternion.Euler(newEulers);
		p_targetTransform.localPosition = interpolatedPosition;
	}

	/// <summary>
	/// Fits the track into the minimap by setting this transform's scale, then sizes the markers
	/// and the line shader to match.
	/// </summary>
	private void CalculateScale()
	{
		Vector3 leftmostPoint = Vector3.one * Mathf.Infinity;
		Vector3 rightmostPoint = Vector3.one * -Mathf.Infinity;
		Vector3 trackMaxPoint = Vector3.one * -Mathf.Infinity;
		Vector3 trackMinPoint = Vector3.one * Mathf.Infinity;

		for( int i = 0; i < m_points.Count; i++ )
		{
			Vector3 currentPoint = m_points[i];

			if( currentPoint.x < leftmostPoint.x )
			{
				leftmostPoint = currentPoint;
			}

			if( currentPoint.x > rightmostPoint.x )
			{
				rightmostPoint = currentPoint;
			}

			if( currentPoint.y > trackMaxPoint.y )
			{
				trackMaxPoint = currentPoint;
			}

			if( currentPoint.y < trackMinPoint.y )
			{
				trackMinPoint = currentPoint;
			}
		}

		// Distances are measured between whole extreme points, not only along x or y.
		float minimapWidth = Vector3.Distance( leftmostPoint, rightmostPoint );
		float minimapHeight = Vector3.Distance( trackMaxPoint, trackMinPoint );
		float trackArea = minimapWidth * minimapHeight;
		// Despite the name, this is the longer of the two lengths.
		float maxArea = Mathf.Max( minimapWidth, minimapHeight );
		// Example: 200 by 100 gives area 20000 and log10(20000^1.01) ≈ 4.34. The longer side
		// exceeds 150, so the base is 120 and newScale ≈ 120×4.34/200 ≈ 2.61.
		float logarithm = Mathf.Log10( Mathf.Pow( trackArea, 1.01f ) );
		float scale = maxArea > 150f ? 120f : 90f;
		float newScale = scale * logarithm / maxArea;
		float rangeScale = RRApplication.Instance.Level.MinimapScale;

		// A level value of 0 leaves the computed scale as it is.
		if( rangeScale != 0f )
		{
			newScale *= rangeScale;
		}

		transform.localScale = new Vector3( newScale, newScale, newScale );
		transform.localEulerAngles = new Vector3( 0f, 0f, RRApplication.Instance.Level.MinimapRotation );
		// Markers are children of this transform, so 4/scale cancels the parent scale and keeps
		// their size constant; only pairs registered by now are resized.
		Vector3 newMinimapCarScale = Vector3.one * ( 4f / newScale );
		List<MinimapController.EvaluatorCarPair> evaluatorCarPairs = m_controller.EvaluatorCarPairs;

		for( int i = 0; i < evaluatorCarPairs.Count; i++ )
		{
			evaluatorCarPairs[i].MinimapCar.localScale = newMinimapCarScale;
		}

		m_controller.FirstPlaceMinimapCar.localScale = newMinimapCarScale;
		// The same factor goes to the line shader's _Scale.
		float precision = 4f / newScale;
		LineRenderer renderer = gameObject.GetComponent<LineRenderer>();
		renderer.material.SetFloat( m_scaleId, precision );
	}
}
