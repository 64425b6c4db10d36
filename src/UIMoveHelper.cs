/*
 * Pages a Target transform by steps of Offset from its starting local position. GoToPage moves it
 * instantly; Drag animates the move over time. Drag picks the next page and computes a constant
 * velocity that covers Offset in at least half a second. Update then moves Target by that velocity
 * each frame until the time runs out, snaps to the exact target and fires OnDragFinish. OnDrag
 * takes a drag delta and starts at most one step, and only while no animation is running.
 */
using System;
using UnityEngine;

public class UIMoveHelper : MonoBehaviour
{
    public Transform Target;
    public Vector2 Offset;
    public float Duration;

    [HideInInspector]
    public uint TotalPage;
    [HideInInspector]
    public uint CurrentPage;

    private bool m_isDraging;
    private Vector2 m_dragSpeed;
    private float m_curDuration;
    private Vector2 m_target;
    private Vector2 m_rawContentVec2;

    public System.Action OnDragBegin;
    public System.Action OnDragFinish;

    private void Awake()
    {
        // The starting position counts as page 0. Page n sits at this position minus Offset times
        // n.
        m_rawContentVec2 = Target.transform.localPosition;
        CurrentPage = 0;
    }

    private void OnDisable()
    {
        Reset();
    }

    private void Update()
    {
        if (m_isDraging)
        {
            m_curDuration -= Time.deltaTime;
            Target.localPosition += new Vector3(m_dragSpeed.x * Time.deltaTime, m_dragSpeed.y * Time.deltaTime, 0);
            // Any overshoot on the last frame is removed by snapping to the stored target.
            if (m_curDuration < 0)
            {
                Target.localPosition = m_target;
                m_isDraging = false;
                m_curDuration = 0.0f;

                OnDragFinish.SafeCall();
            }
        }
    }

    public void GoToPage(uint page)
    {
        // Requests past TotalPage are clamped to TotalPage.
        if (page > TotalPage)
        {
            page = TotalPage;
        }

        // Example: with Offset (400, 0), page 2 puts Target 800 units left of its start.
        Target.localPosition = m_rawContentVec2 - Offset * page;
        
        CurrentPage = page;

        OnDragBegin.SafeCall();
        OnDragFinish.SafeCall();
    }

    /// <summary>
    /// isLeft means moving to the next page, which shifts the content by minus Offset. DragLeft and
    /// DragRight reach this without the page bounds or running-animation checks that OnDrag
    /// applies.
    /// </summary>
    private void Drag(bool isLeft)
    {
        if (isLeft)
        {
            CurrentPage++;
        }
        else
        {
            CurrentPage--;
        }

        m_curDuration = Duration;
        // Durations below 0.5 are raised to 0.5. For example, Duration 0.2 with Offset (400, 0)
        // gives a speed of 800 units per second.
        if (m_curDuration < 0.5f)
        {
            m_curDuration = 0.5f;
        }

        m_dragSpeed = Offset/m_curDuration;
        if (isLeft)
        {
            m_dragSpeed = -m_dragSpeed;
            m_target = new Vector3(Target.localPosition.x - Offset.x, Target.localPosition.y - Offset.y);
        }
        else
        {
            m_target = new Vector3(Target.localPosition.x + Offset.x, Target.localPosition.y + Offset.y);
        }

        m_isDraging = true;

        OnDragBegin.SafeCall();
    }

    /// <summary>
    /// Also called from OnDisable. Disabling mid-animation returns Target to page 0 without firing
    /// OnDragFinish.
    /// </summary>
    public void Reset()
    {
        Target.transform.localPosition = m_rawContentVec2;
        CurrentPage = 0;
        m_isDraging = false;
    }

    public void OnDrag(GameObject go, Vector2 delta)
    {
        if (m_isDraging)
        {
            return;
        }

        // A negative x delta advances when pages remain. A positive one goes back unless already
        // on page 0. A zero x delta does nothing.
        if (TotalPage > CurrentPage && delta.x < 0)
        {
            Drag(true);
        }
        else if (CurrentPage > 0 && delta.x > 0)
        {
            Drag(false);
        }       
    }
    
    public void DragLeft(GameObject go)
    {
        Drag(true);
    }

    public void DragRight(GameObject go)
    {
        Drag(false);
    }
}
