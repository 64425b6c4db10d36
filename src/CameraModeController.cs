using System;
using UnityEngine;

/// <summary>
/// Switches the pixel-art ("retro") camera mode and the pixel camera used for share images.
/// </summary>
public class CameraModeController : MonoBehaviour
{
    public void EnablePixelCamera(bool p_enable)
    {
        throw new NotImplementedException();
    }

    public void EnableSharePixelCamera(bool p_enable)
    {
        throw new NotImplementedException();
    }

    public void DisableSharePixelCamera()
    {
        throw new NotImplementedException();
    }
}
