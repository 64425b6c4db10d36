using UnityEngine;

public class SharePixelCameraActivator : MonoBehaviour
{
    #region MonoBehavior callbacks

    void OnEnable()
    {
        RRApplication.Instance.CameraMode.EnableSharePixelCamera(true);
    }

    void OnDisable()
    {
#if UNITY_EDITOR
        if (HResources.IsDestroyed == false)
#endif

        {
            RRApplication.Instance.CameraMode.DisableSharePixelCamera();
        }
    }

    #endregion
}
