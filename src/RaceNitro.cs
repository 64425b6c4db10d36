/*
 * Nitro pickup that gives the car a nitro pickup, fires its nitro event and plays a sound. Outside
 * endless races it is flagged as collected.
 */
using UnityEngine;

public class RaceNitro : RaceCollectible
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
        RRApplication.Instance.Game.PlayerCar.GetNitroPickup();
        RRApplication.Instance.Game.PlayerCar.OnNitroCollect.SafeCall();
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_getnitro", false);
    }
}
