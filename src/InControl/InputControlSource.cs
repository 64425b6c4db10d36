/*
 * Declares a control source read from a device as a float value or bool state.
 */
namespace InControl
{
	public interface InputControlSource
	{
		float GetValue( InputDevice inputDevice );

		bool GetState( InputDevice inputDevice );
	}
}
