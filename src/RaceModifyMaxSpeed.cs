/*
 * Max-speed pickup that calls the car's DoModifyMaxSpeed. It then initializes a ModifyMaxSppedBuff
 * with _duration and _modifySpeed.
 */
using UnityEngine;

public class RaceModifyMaxSpeed : RaceCollectible {

    #region inspector
    [SerializeField]
    float _duration = 5;

    [SerializeField]
    float _modifySpeed = 30;
    #endregion

    protected override void Awake()
    {
        base.Awake();
        m_collectOnce = !_IsEndless();
    }

    protected override void OnCollect()
    {
        // Here the car method runs before the buff setup; the magic box does the reverse.
        RRApplication.Instance.Game.PlayerCar.DoModifyMaxSpeed();

        var buff = RRApplication.Instance.Game.PlayerCar.PlayerView.GetComponent<ModifyMaxSppedBuff>();
        if (buff == null)
        {
            buff = RRApplication.Instance.Game.PlayerCar.PlayerView.gameObject.AddComponent<ModifyMaxSppedBuff>();
        }
        buff.Init(_duration, _modifySpeed);
    }
}
