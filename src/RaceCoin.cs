/*
 * Coin pickup that registers the coin with the game and fires the car's coin event. In endless
 * races it also calls AddScore(0) and refreshes the HUD coin count.
 */
using UnityEngine;

public class RaceCoin : RaceCollectible
{
    #region MonoBehaviour methods

    protected override void Awake()
    {
        base.Awake();
        m_collectOnce = !_IsEndless();
    }

    #endregion

    protected override void OnCollect()
    {
        RRApplication.Instance.Game.RegisterCollectedCoin();
        RRApplication.Instance.Game.PlayerCar.OnCoinCollect.SafeCall();

        if (StaticData.RaceType == RaceType.Endless)
        {
            EndlessProcess.instance.AddScore(0);
            RRApplication.Instance.UI.HUD.RefreshRaceCoinNum();
        }
    }
}
