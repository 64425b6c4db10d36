// Replaces InControl's BindingSource, DeviceBindingSource and BindingListenOptions (what an action is bound to).
namespace InControl
{
    public abstract class BindingSource : InputControlSource
    {
        public abstract float GetValue(InputDevice inputDevice);

        public bool GetState(InputDevice inputDevice) { return GetValue(inputDevice) > 0.5f; }
    }

    // A control of the active gamepad.
    public class DeviceBindingSource : BindingSource
    {
        public InputControlType Control { get; private set; }

        public DeviceBindingSource(InputControlType control) { Control = control; }

        public override float GetValue(InputDevice inputDevice) { return inputDevice == null ? 0f : inputDevice.GetValue(Control); }
    }

    public class BindingListenOptions
    {
    }
}
