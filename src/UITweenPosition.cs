/*
 * Moves a RectTransform's anchored position at constant speed between StartPos and EndPos over
 * Duration seconds, forwards or backwards, then either restarts or stops and raises OnPlayToEnd.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent (typeof(RectTransform))]
public class UITweenPosition : MonoBehaviour {
    public Vector2 StartPos;
    public Vector2 EndPos;
    
    public float Duration = 10.0f;
    public bool IsLoop = false;
    public bool PlayOnAwake = false;

    public event Action OnPlayToEnd;

    private RectTransform m_rectTrans;
    private Vector2 m_vectorSpan;
    private bool isPlaying = false;
    private float m_leftTime=0;
    private bool m_isForwards = true;

	// Use this for initialization
	void Awake () {
        m_rectTrans = GetComponent<RectTransform>();
        isPlaying = false;
        m_leftTime = 0;
        m_isForwards = true;

        if (PlayOnAwake)
            PlayForwards();
	}
    public void PlayForwards()
    {
        SetPosToStart();
        // This is a per-second velocity; Update adds it times the frame time, so the step per
        // frame follows the frame rate.
        m_vectorSpan = (EndPos - StartPos) / Duration;
        isPlaying = true;
        m_isForwards = true;
        m_leftTime = Duration;
    }
    public void PlayBackwards()
    {
        SetPosToEnd();
        m_vectorSpan = (StartPos - EndPos) / Duration;
        isPlaying = true;
        m_isForwards = false;
        m_leftTime = Duration;
    }

    public void SetPosToStart()
    {
        m_rectTrans.anchoredPosition = StartPos;
    }
    public void SetPosToEnd()
    {
        m_rectTrans.anchoredPosition = EndPos;
    }
	// Update is called once per frame
	void Update () {
        if (!isPlaying)
            return;
        // The tween moves by increments, so writes to anchoredPosition from elsewhere during play
        // shift the whole remaining path.
        m_rectTrans.anchoredPosition = m_rectTrans.anchoredPosition + m_vectorSpan * Time.deltaTime;
        m_leftTime -= Time.deltaTime;
        if(m_leftTime <0)
        {
            // Looping restarts in the same direction by jumping back to its first point, and
            // raises the event before the jump.
            if (IsLoop)
            {
                OnPlayToEnd.SafeCall();
                if (m_isForwards)
                    PlayForwards();
                else
                    PlayBackwards();
            }
            else
            {
                // A one-shot tween snaps to its exact target, since the last frame step has gone
                // past it, and raises the event after the snap.
                isPlaying = false;
                m_leftTime = 0;
                if (m_isForwards)
                    SetPosToEnd();
                else
                    SetPosToStart();
                OnPlayToEnd.SafeCall();
            }

        }
	}
}
