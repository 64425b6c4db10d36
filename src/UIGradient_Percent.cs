using System;
using UnityEngine;

/// <summary>
/// Colours a UIGradient after a percentage (the HUD fuel gauge).
/// </summary>
public class UIGradient_Percent
{
    private UIGradient m_gradient;

    public void Init(UIGradient p_gradient)
    {
        m_gradient = p_gradient;
    }

    /// <summary>   Tints the gauge from red (empty) to white (full).   **/
    public void SetPercentColor(float p_percent)
    {
        if (m_gradient != null)
            m_gradient.topColor = Color.Lerp(Color.red, Color.white, p_percent);
    }
}
