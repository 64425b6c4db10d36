// Replaces InControl's InputDevice and InputManager (stand-in: no gamepad is ever attached, the active device is the null device).
namespace InControl
{
    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice();

        // The value of one control, 0..1; a device without that control (and the null device) reads 0.
        public virtual float GetValue(InputControlType control) { return 0f; }
    }

    public static class InputManager
    {
        public static InputDevice ActiveDevice { get { return InputDevice.Null; } }
    }
}
