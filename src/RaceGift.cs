/*
 * Gift pickup that registers the gift, fires the car's gift event and plays a sound. It sets
 * m_collectOnce in every race type.
 */
using UnityEngine;

public class RaceGift : RaceCollectible 
{
    #region MonoBehaviour methods

    protected override void Awake()
    {
        base.Awake();
        m_collectOnce = true;
    }

    #endregion

    protected override void OnCollect()
    {
        RRApplication.Instance.Game.RegisterCollectedGift();
        RRApplication.Instance.Game.PlayerCar.OnGiftCollect.SafeCall();
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_getnitro", false);
    }
}
