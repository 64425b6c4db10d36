using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Results row for the finishing position and the tokens it earned, with its fill animation.
/// </summary>
public class PositionRewardsElement : RewardsElement
{
    [SerializeField]
    private Text m_txtPosition;

    public void SetPosition(int position)
    {
        m_txtPosition.text = position + HudController.GetOrdinal(position);
    }
}
