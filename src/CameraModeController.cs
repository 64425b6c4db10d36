using System;
using UnityEngine;

/// <summary>
/// Switches the pixel-art ("retro") camera mode and the pixel camera used for share images.
/// </summary>
public class CameraModeController : MonoBehaviour
{
    [SerializeField]
    private GameObject m_pixelCamera;

    [SerializeField]
    private GameObject m_sharePixelCamera;

    /// <summary>The retro mode follows the profile from the start of each scene.</summary>
    private void Start()
    {
        EnablePixelCamera(UserProfilePersistence.Instance.UserProfile.PixelCameraOn);
    }

    public void EnablePixelCamera(bool p_enable)
    {
        m_pixelCamera.SetActive(p_enable);
    }

    /// <summary>   The share picture is taken through the pixel camera while sharing.   **/
    public void EnableSharePixelCamera(bool p_enable)
    {
        m_sharePixelCamera.SetActive(p_enable);
    }

    public void DisableSharePixelCamera()
    {
        m_sharePixelCamera.SetActive(false);
    }
}
