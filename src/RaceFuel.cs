/*
 * Fuel pickup: refuels the player car, fires its fuel event and plays a sound, leaving
 * m_collectOnce false.
 */
using UnityEngine;

public class RaceFuel : RaceCollectible
{
    protected override void OnCollect()
    {
        RRApplication.Instance.Game.PlayerCar.GetFuelPickup();
        RRApplication.Instance.Game.PlayerCar.OnFuelCollect.SafeCall();
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_getgas", false);
    }
}
