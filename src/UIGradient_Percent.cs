using System;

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

    public void SetPercentColor(float p_percent)
    {
        throw new NotImplementedException();
    }
}
