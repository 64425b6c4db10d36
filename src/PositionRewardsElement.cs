using System;
using UnityEngine;

/// <summary>
/// Results row for the finishing position and the tokens it earned, with its fill animation.
/// </summary>
public class PositionRewardsElement : MonoBehaviour
{
    public void SetPosition(int position)
    {
        throw new NotImplementedException();
    }

    public void SetAmount(int earnedTokens, int totalTokens)
    {
        throw new NotImplementedException();
    }

    public void StartAnimation(float seconds, Action onFinish)
    {
        throw new NotImplementedException();
    }

    public void SkipAnimation()
    {
        throw new NotImplementedException();
    }

    public bool HasEarnedGoodResult()
    {
        throw new NotImplementedException();
    }

    public void CheckProScoreTotalColor()
    {
        throw new NotImplementedException();
    }

    public void CheckGoodResultFeedback()
    {
        throw new NotImplementedException();
    }
}
