/*
 * Plays a configured sound group when the player's car enters this trigger at 300 km/h or faster.
 * Cars that are not the player's are filtered out by the view type check. Awake disables the
 * component when no group name is set.
 */
using Branevia.DoctorAudio;
using UnityEngine;

public class PropTriggerAudio : MonoBehaviour 
{
    [SerializeField]
    private string m_audioGroupName;

    private void Awake()
    {
        if (string.IsNullOrEmpty(m_audioGroupName))
        {
            enabled = false;
        }
    }

    private void OnTriggerEnter(Collider p_collider)
    {
        var collidable = p_collider.GetComponent<CarCollidable>();

        if (collidable != null && collidable.View is PlayerCarTrackView)
        {
            var playerCar = collidable.View as PlayerCarTrackView;

            if (playerCar.Controller.CurrentSpeedKPH >= 300)
            {
                // This is the 2D play, so the sound is not placed at the trigger's position.
                DoctorAudio.Play(m_audioGroupName);
            }

        }
    }

}
