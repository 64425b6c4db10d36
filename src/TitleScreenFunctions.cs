/*
 * Plays the touch-to-start sound and requests the Map scene after p_delay. Every later call on
 * this instance is ignored, because _isLoading is never cleared.
 */
using UnityEngine;

public class TitleScreenFunctions : MonoBehaviour
{
    bool _isLoading;

    public void LoadMapDelayed(float p_delay)
    {
        if (_isLoading)
            return;
        _isLoading = true;
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_touchtostart", false);
        LoadingManager.LoadScene(EProjectScene.Map, p_delay, false);
    }
}
