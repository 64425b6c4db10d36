/*
 * Reports whether the screen is wider than 16:9.
 */
using UnityEngine;

public class HResolutionUtil
{
    public static bool IsWiderResolution()
    {
        float targetResolution = 16.0f / 9.0f;
        float currentResolution = (Screen.width * 1.0f) / Screen.height;

        // Ratios within 0.001 of 16:9 count as not wider: 1920x1080 gives false, while 2340x1080
        // (about 2.17) gives true.
        if (Mathf.Abs(currentResolution - targetResolution) < 0.001 || currentResolution < targetResolution)
        {
            return false;
        }

        return true;
    }
}
