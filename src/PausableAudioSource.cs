/*
 * Pauses and resumes the sibling AudioSource on TimeManager pause events, registering in Awake and
 * unregistering in OnDestroy. PlayPausable starts playback only when it is not already playing.
 */
using UnityEngine;


public class PausableAudioSource : MonoBehaviour
{
    AudioSource _source;

    void Awake()
    {
        TimeManager.AddPauseListener(OnPause);

        _source = GetComponent<AudioSource>();
    }

    public void PlayPausable()
    {
        if (!_source.isPlaying)
            _source.Play();
    }

    void OnPause(bool p_value)
    {
        if (p_value)
            _source.Pause();
        else
            _source.UnPause();
    }

    void OnDestroy()
    {
        TimeManager.RemovePauseListener(OnPause);
    }
}
