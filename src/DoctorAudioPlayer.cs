/*
 * Forwards sound requests to DoctorAudio. The toggle variants play only when the toggle turns on,
 * so turning one off stays silent.
 */
using UnityEngine;

public class DoctorAudioPlayer : MonoBehaviour
{
	public void Play( string p_group )
	{
		Branevia.DoctorAudio.DoctorAudio.Play( p_group );
	}

	public void PlayToggleSound( bool p_value )
	{
		if( !p_value ) return;

		Branevia.DoctorAudio.DoctorAudio.Play( "sfx_ui_buttonselect" );
	}

	public void PlayToggleUpgradeSound( bool p_value )
	{
		if( !p_value ) return;

		Branevia.DoctorAudio.DoctorAudio.Play( "sfx_ui_buttonupgrades" );
	}
}
