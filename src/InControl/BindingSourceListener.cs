/*
 * Declares a resettable listener that yields a binding source from listen options and a device.
 */
namespace InControl
{
	public interface BindingSourceListener
	{
		void Reset();
		
		BindingSource Listen( BindingListenOptions listenOptions, InputDevice device );
	}
}
