using UnityEngine;

/// <summary>
/// [2D only] Scale the camera's orthographic size based on screen resolution and set a desired pixel prefect settings
/// </summary>
[ExecuteInEditMode]
public class Scale2dCamera : MonoBehaviour
{
    [SerializeField]
    private Camera targetCamera;

    [SerializeField]
    private int targetWidth = 640; // base target width

    [SerializeField]
    private float pixelsToUnits = 100f;  // How many pixels in your sprite should fit in 1 unity

    private void Awake()
    {
        if (targetCamera == null)
        {
            targetCamera = GetComponent<Camera>();
        }
    }

    private void Update()
    {
        if (targetCamera == null) return;

        // Keeps the visible width at targetWidth pixels. At 1080x1920, height = 640/1080*1920 ≈
        // 1138, so orthographicSize = 1138/100/2 = 5.69 units.
        int height = Mathf.RoundToInt((targetWidth/(float)Screen.width)*Screen.height);
        targetCamera.orthographicSize = (((float)height / pixelsToUnits) / 2f);
    }
}
