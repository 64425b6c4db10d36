using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the clips of the legacy Animation on the same object forwards or backwards at 1x or 2x;
/// the "AndDeactivate" variants hide the object once the clip has finished.
/// </summary>
public class UIAnimationComponent : MonoBehaviour
{
    private Animation m_animation;
    private Coroutine m_deactivation;

    private Animation CachedAnimation
    {
        get
        {
            if (m_animation == null)
                m_animation = GetComponent<Animation>();
            return m_animation;
        }
    }

    public void PlayForward1x(string p_clip)
    {
        Play(p_clip, 1f);
    }

    public void PlayForward2x(string p_clip)
    {
        Play(p_clip, 2f);
    }

    public void PlayBackward1x(string p_clip)
    {
        Play(p_clip, -1f);
    }

    /// <summary>
    /// Cancels a pending deactivation from an earlier backward play, so the object stays shown.
    /// </summary>
    public void PlayForward2xAndStopDeactivation(string p_clip)
    {
        StopDeactivation();
        Play(p_clip, 2f);
    }

    public void PlayBackward1xAndDeactivate(string p_clip)
    {
        PlayAndDeactivate(p_clip, -1f);
    }

    public void PlayBackward2xAndDeactivate(string p_clip)
    {
        PlayAndDeactivate(p_clip, -2f);
    }

    private void PlayAndDeactivate(string p_clip, float p_speed)
    {
        StopDeactivation();
        bool playing = Play(p_clip, p_speed);
        if (playing && gameObject.activeInHierarchy)
            m_deactivation = StartCoroutine(DeactivateWhenDone(p_clip));
        else
            gameObject.SetActive(false);
    }

    private bool Play(string p_clip, float p_speed)
    {
        Animation anim = CachedAnimation;
        if (anim == null)
            return false;

        AnimationState state = anim[p_clip];
        if (state == null)
        {
            HDebug.LogWarning(string.Format("[UIAnimationComponent] '{0}' has no clip named '{1}'.", name, p_clip));
            return false;
        }

        state.speed = p_speed;
        state.time = p_speed >= 0f ? 0f : state.length;
        return anim.Play(p_clip);
    }

    private void StopDeactivation()
    {
        if (m_deactivation != null)
        {
            StopCoroutine(m_deactivation);
            m_deactivation = null;
        }
    }

    private IEnumerator DeactivateWhenDone(string p_clip)
    {
        while (CachedAnimation != null && CachedAnimation.IsPlaying(p_clip))
            yield return null;
        m_deactivation = null;
        gameObject.SetActive(false);
    }
}
