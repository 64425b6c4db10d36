/*
 * Snaps a ScrollRect's content to one of a list of anchored positions. Starting a drag stops any
 * snap and fires the exit event. While dragging, and while coasting after release, the current
 * index is picked again from position and velocity. Once the ScrollRect's speed drops to the
 * threshold, Update moves the content to that target with constant deceleration and then fires the
 * change and enter events. Index lookups assume the targets are sorted by descending x.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;
using System.Collections.Generic;

[RequireComponent(typeof(ScrollRect))]
public sealed class ScrollRectSnap : MonoBehaviour,
									 IBeginDragHandler, 
									IDragHandler, 
									IEndDragHandler {


    #region Serialized


    [SpaceAttribute(10)]
	[SerializeField] private bool m_forceFirstSnap = true;


    [SpaceAttribute(10)]
	[SerializeField] [FormerlySerializedAsAttribute("m_snapVelocityThreshold")] private float m_velocityThreshold = 500f;

	/// <summary>
	/// This is the minimum starting speed of a snap, in anchored-position units per unscaled
	/// second; a faster release speed is kept instead.
	/// </summary>
	[SerializeField] private float m_snapSpeed = 500f;

	[SpaceAttribute(10)]
	[SerializeField] private List<SnapTarget> m_snapTargets;
	[SerializeField] private bool m_snapTowardsDirection;


	[SpaceAttribute(10)]
	[SerializeField] private SnapTargetEnterEvent m_onSnapEnter = new SnapTargetEnterEvent();
	[SerializeField] private SnapTargetEvent m_onSnapTargetChange = new SnapTargetEvent();
	[SerializeField] private SnapTargetExitEvent m_onSnapExit = new SnapTargetExitEvent();

	#endregion

    #region Private Members


    private ScrollRect m_scrollRect;
	private RectTransform m_contentTransform;

	/// <summary>
	/// -1 makes the events report a null previous target; InstantSnapTo overwrites it with the
	/// current index, which starts at 0.
	/// </summary>
	private int m_previousSnapIndex = -1;
	private int m_currentSnapIndex;

	private Vector2 m_dragDirection = Vector2.zero;

	private bool m_coasting;
	private bool m_snapping;

	private Vector2 m_snapFrom = Vector2.zero;
	private Vector2 m_snapTo = Vector2.zero;

	private float m_snapVelocity;
	private float m_snapTotalDisplacement;
	private float m_snapAcceleration;
	private float m_snapDuration;
	private float m_snapTime;

	#endregion

    #region Properties

    public List<SnapTarget> SnapTargets
	{
		get { return m_snapTargets; }
	}

	public SnapTargetEnterEvent OnSnapEnter
	{
		get { return m_onSnapEnter; }
	}

	public SnapTargetEvent OnSnapTargetChange
	{
		get { return m_onSnapTargetChange; }
	}

	public SnapTargetExitEvent OnSnapExit
	{
		get { return m_onSnapExit; }
	}


    #endregion

    #region UnityCallbacks

    void Awake()
	{
		m_scrollRect = GetComponent<ScrollRect>();

        m_contentTransform = m_scrollRect.content.GetComponent<RectTransform>();


        RectTransform trans = m_scrollRect.content.GetComponent<RectTransform>();
        trans.offsetMin = new Vector2(trans.offsetMin.x, 0);
        trans.offsetMax = new Vector2(trans.offsetMax.x, 0);

        // Sorting must come before the first snap because index 0 and the left and right lookups
        // rely on descending x.
        SortSnapTargets();
        
        if(m_forceFirstSnap)
		{
			InstantSnapTo(0);
		}
	}

    void Update()
	{
		if(m_coasting)
		{
			UpdateCoasting();
		}
	
		if(m_snapping)
		{
			UpdateSnapping();
		}
	}

    #endregion

    #region IBeginDragHandler

    public void OnBeginDrag(PointerEventData p_eventData)
	{
		if(m_scrollRect.enabled)
		{
			StopCoasting();
			StopSnapping();

			// This needs at least one target, since the current index is used directly.
			m_onSnapExit.Invoke(m_snapTargets[m_currentSnapIndex]);
		}
	}

	#endregion
	
	#region IDragHandler

    public void OnDrag(PointerEventData p_eventData)
	{
		if(m_scrollRect.enabled)
		{
			UpdateNextSnapIndex(m_scrollRect.velocity);
		}
    }

	#endregion
	
	#region IEndDragHandler

	public void OnEndDrag(PointerEventData p_eventData)
	{
		if(m_scrollRect.enabled)
		{
	    	StartCoasting(m_scrollRect.velocity);
		}
    }

	#endregion

	public void InstantSnapTo(int p_index)
	{
		// An index past the end falls back to 0 with a warning, and a negative index does nothing;
		// with an empty list nothing happens.
		if(p_index >= m_snapTargets.Count)
		{
			p_index = 0;
			HDebug.LogWarning("[ScrollRectSnap] Trying to snap to an unavailable location, snapping to first cup.");
		}

		if(p_index >= 0 && p_index < m_snapTargets.Count)
		{
			m_previousSnapIndex = m_currentSnapIndex;
			m_currentSnapIndex = p_index;

			m_contentTransform.anchoredPosition = m_snapTargets[p_index].Position;

			SnapTarget previousTarget = (0 <= m_previousSnapIndex && m_previousSnapIndex < m_snapTargets.Count) ? m_snapTargets[m_previousSnapIndex] : null;
			// Events fire in the order exit, change, enter, and the previous target is null when
			// m_previousSnapIndex is out of range.
			m_onSnapExit.Invoke(previousTarget);
			m_onSnapTargetChange.Invoke(previousTarget, m_snapTargets[m_currentSnapIndex]);
			m_onSnapEnter.Invoke(m_snapTargets[m_currentSnapIndex]);
		}
	}

	public void InstantSnapTo(string p_name)
	{
		InstantSnapTo(GetSnapTargetIndex(p_name));
	}


    //Public Methods

    public void SnapTo(int p_index)
	{
		// Out-of-range indexes are ignored. StopMovement zeroes the ScrollRect velocity, so
		// StartSnapping then starts at m_snapSpeed.
		if(p_index >= 0 && p_index < m_snapTargets.Count)
		{
			m_scrollRect.StopMovement();
	
			StopCoasting();
			StopSnapping();

			m_onSnapExit.Invoke(m_snapTargets[m_currentSnapIndex]);

			m_previousSnapIndex = m_currentSnapIndex;
			m_currentSnapIndex = p_index;

			m_dragDirection = m_snapTargets[m_currentSnapIndex].Position - m_contentTransform.anchoredPosition;

			StartSnapping();
		}
	}
	
	public void SnapRight()
	{
		if(m_currentSnapIndex + 1 < m_snapTargets.Count)
		{
			SnapTo(m_currentSnapIndex + 1);
		}
	}
	
	public void SnapLeft()
	{
		if(m_currentSnapIndex - 1 >= 0)
		{
			SnapTo(m_currentSnapIndex - 1);
		}
	}

	public bool SnapRightCheck()
	{
		if(m_currentSnapIndex + 1 < m_snapTargets.Count)
		{
			SnapTo(m_currentSnapIndex + 1);
			return true;
		}
		return false;
	}
	public bool SnapLeftCheck()
	{
		if(m_currentSnapIndex - 1 >= 0)
		{
			SnapTo(m_currentSnapIndex - 1);
			return true;
		}
		return false;
	}

	public void AddSnapTarget(SnapTarget p_target)
	{
		m_snapTargets.Add(p_target);
	}
	
	public void SortSnapTargets()
	{
		// The comparison is negated to sort by descending x, so x values 0, -600, -300 become 0,
		// -300, -600.
		m_snapTargets.Sort((a,b) => -a.Position.x.CompareTo(b.Position.x));
	}

    #region Coasting


    private void StartCoasting(Vector2 p_velocity)
	{
		m_coasting = true;
		m_dragDirection = p_velocity;
	}
	
	private void UpdateCoasting()
	{
		UpdateNextSnapIndex(m_dragDirection);

		// Coasting ends once the ScrollRect's speed is at or below m_velocityThreshold, and the
		// index picked on this frame is the one snapped to.
		if(Mathf.Abs(m_scrollRect.velocity.magnitude) <= m_velocityThreshold)
		{
			StopCoasting();
			StartSnapping();
		}
	}
	
	private void StopCoasting()
	{
		m_coasting = false;
    }

    #endregion

    #region Snapping


    private void StartSnapping()
	{
		m_snapping = true;
		
		m_snapFrom = m_contentTransform.anchoredPosition;
		m_snapTo = m_snapTargets[m_currentSnapIndex].Position;
		
		// The velocity has to be read before the StopMovement call below clears it.
		m_snapVelocity = Mathf.Max(m_scrollRect.velocity.magnitude, m_snapSpeed);
		m_snapTotalDisplacement = (m_snapTo - m_snapFrom).magnitude + Mathf.Epsilon;
		
		// Constant deceleration brings speed v to zero exactly after distance D: a = v²/(2D), and
		// the duration v/a = 2D/v. For D = 200 and v = 500, a = 625 and the snap takes 0.8 s;
		// Epsilon keeps D above zero when the content already sits on the target.
		m_snapAcceleration = (m_snapVelocity * m_snapVelocity) / (2f * m_snapTotalDisplacement);
		
		m_snapDuration = Mathf.Approximately(m_snapAcceleration, 0f) ? 1f : m_snapVelocity / m_snapAcceleration;
		// Starting at one frame's unscaled delta moves the content on the first update, and
		// unscaled time keeps snapping running when the time scale is zero.
		m_snapTime = Time.unscaledDeltaTime;

	    m_scrollRect.StopMovement(); 
    }

    private void UpdateSnapping()
	{
		if (m_snapTime < m_snapDuration)
		{
			// The distance covered so far is v·t − ½·a·t², turned into a Lerp fraction; with the
			// numbers above, t = 0.4 s gives 200 − 50 = 150, a fraction of 0.75.
			float distance = m_snapVelocity * m_snapTime - 0.5f * m_snapAcceleration * m_snapTime * m_snapTime;
			
			m_contentTransform.anchoredPosition = Vector2.Lerp(m_snapFrom, m_snapTo, distance / m_snapTotalDisplacement);
			m_snapTime += Time.unscaledDeltaTime;
		}
		else
		{
               // Landing exactly on m_snapTo removes the remainder of the last step; no exit event
               // fires here because it was sent when the drag or SnapTo began.
               m_contentTransform.anchoredPosition = m_snapTo;

            StopSnapping();

             // Reports a null previous target when no valid previous index exists.
             SnapTarget previousTarget = (0 <= m_previousSnapIndex && m_previousSnapIndex < m_snapTargets.Count) ? m_snapTargets[m_previousSnapIndex] : null;
             m_onSnapTargetChange.Invoke(previousTarget, m_snapTargets[m_currentSnapIndex]);
			m_onSnapEnter.Invoke(m_snapTargets[m_currentSnapIndex]);
        }
    }

    private void StopSnapping()
	{
		m_snapping = false;
	}

	#endregion

	private void UpdateNextSnapIndex(Vector2 p_velocity)
	{
		int currentSnap = m_currentSnapIndex;

		// The previous index changes only when the picked index differs, so it holds the last
		// different target.
		m_currentSnapIndex = GetNextSnapTargetIndex(m_contentTransform.anchoredPosition, p_velocity);

		if(currentSnap != m_currentSnapIndex)
		{
			m_previousSnapIndex = currentSnap;
		}
	}

	public void Enable(bool p_value)
	{
        m_scrollRect.enabled = p_value;
    }

    //Public Methods
    public int GetSnapTargetIndex(string p_name)
	{
		for (int i = 0; i < m_snapTargets.Count; ++i)
		{
			// p_name must not be null; an unknown name logs an error and returns 0, so
			// InstantSnapTo(string) then goes to the first target.
			if(p_name.Equals(m_snapTargets[i].Name))
			{
				return i;
			}
		}

		HDebug.LogError(string.Format("[ScrollRectSnap::GetSnapIndex] Couldn't find index for {0}. Returning zero.", p_name));
		return 0;
	}


	public int GetCurrentSnapTargetIndex()
	{
		return m_currentSnapIndex;
	}

    //Index getters
    private int GetNextSnapTargetIndex(Vector2 p_position, Vector2 p_velocity)
	{
		if (m_snapTowardsDirection)
		{
			// A positive x velocity moves the content toward larger x, and after sorting those
			// targets sit at lower indexes.
			if(p_velocity.x > 0) // Left
			{
				return GetLeftSnapTargetIndex(p_position);
			}
			
			return GetRightSnapTargetIndex(p_position);
		}

		return GetClosestSnapTargetIndex(p_position);
	}

	private int GetClosestSnapTargetIndex(Vector2 p_position)
	{
		// The target nearest by squared distance on both axes wins; ties keep the lower index, and
		// an empty list gives 0.
		int result = 0;
		float smallestDelta = float.MaxValue;

		for(int i = 0; i < m_snapTargets.Count; ++i)
		{
			var position = m_snapTargets[i].Position;
			var delta = (position - p_position).sqrMagnitude;
			
			if (delta < smallestDelta)
			{
				result = i;
				smallestDelta = delta;
			}
		}
		
		return result;
	}

	private int GetLeftSnapTargetIndex(Vector2 p_currentPosition)
	{
		for(int i = 0; i < m_snapTargets.Count - 1; ++i)
		{
			// Finds the first pair of neighbours whose x span contains the position and returns
			// the larger-x end, or 0 outside every span; with targets at 0, -300, -600, a position
			// of -100 gives 0.
			if(m_snapTargets[i].Position.x >= p_currentPosition.x && p_currentPosition.x >= m_snapTargets[i+1].Position.x)
			{
				return i;
			}
		}
		
		return 0;
	}

	private int GetRightSnapTargetIndex(Vector2 p_currentPosition)
	{
		for(int i = 0; i < m_snapTargets.Count - 1; ++i)
		{
			// This is the same span search but it returns the smaller-x end, or the last index
			// outside every span; with the same targets, -100 gives 1 and 50 gives 2.
			if(m_snapTargets[i].Position.x >= p_currentPosition.x && p_currentPosition.x >= m_snapTargets[i+1].Position.x)
			{
				return i+1;
			}
		}
		
		return (m_snapTargets.Count - 1);
    }

	[System.Serializable]
    public class SnapTarget
    {
        public string Name;
        public Vector2 Position;
        public Transform Content;
    }

    [System.Serializable]
    public class SnapTargetEnterEvent : UnityEvent<SnapTarget> { }

    [System.Serializable]
    public class SnapTargetEvent : UnityEvent<SnapTarget, SnapTarget> { }


    [System.Serializable]
    public class SnapTargetExitEvent : UnityEvent<SnapTarget> { }

}
