using System;
using UnityEngine;

/// <summary>
/// Switches the pixel-art ("retro") camera mode and the pixel camera used for share images.
/// </summary>
public class CameraModeController : MonoBehaviour
{
    public bool IsPixelCameraOn { get; private set; }
    public bool IsSharePixelCameraOn { get; private set; }

    /// <summary>   The retro (pixel) camera of the options, kept in the profile.   **/
    public void EnablePixelCamera(bool p_enable)
    {
        IsPixelCameraOn = p_enable;
        UserProfilePersistence.Instance.UserProfile.PixelCameraOn = p_enable;
    }

    /// <summary>   The share picture is taken through the pixel camera while sharing.   **/
    public void EnableSharePixelCamera(bool p_enable)
    {
        IsSharePixelCameraOn = p_enable;
    }

    public void DisableSharePixelCamera()
    {
        EnableSharePixelCamera(false);
    }
}
