/*
 * Invincibility pickup that starts an InvincibleBuff for _duration seconds and switches the car to
 * invincible.
 */
using UnityEngine;

public class RaceInvincible : RaceCollectible
{
    #region Inspector
    [SerializeField]float _duration = 5;
    #endregion

    protected override void Awake()
    {
        base.Awake();
        m_collectOnce = !_IsEndless();
    }

    protected override void OnCollect()
    {
        // Reusing an existing buff means repeated pickups call Init on one component instead of
        // adding another.
        var buff = RRApplication.Instance.Game.PlayerCar.PlayerView.GetComponent<InvincibleBuff>();
        if (buff == null)
        {
            buff = RRApplication.Instance.Game.PlayerCar.PlayerView.gameObject.AddComponent<InvincibleBuff>();
        }
        buff.Init(_duration);
        RRApplication.Instance.Game.PlayerCar.DoInvincible();
    }
}
