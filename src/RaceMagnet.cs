/*
 * Magnet pickup that reuses or adds the MagnetBuff and calls Init with _duration and _distance.
 * Outside endless races it is flagged as collected.
 */
using UnityEngine;

public class RaceMagnet : RaceCollectible {

    #region inspector
    [SerializeField]
    float _duration = 5;

    [SerializeField]
    float _distance = 50;
    #endregion

    protected override void Awake()
    {
        base.Awake();
        m_collectOnce = !_IsEndless();
    }

    protected override void OnCollect()
    {
        var magnet = RRApplication.Instance.Game.PlayerCar.PlayerView.GetComponent<MagnetBuff>();
        if(magnet == null)
        {
            magnet = RRApplication.Instance.Game.PlayerCar.PlayerView.gameObject.AddComponent<MagnetBuff>();
        }
        magnet.Init(_duration, _distance);
    }
}
