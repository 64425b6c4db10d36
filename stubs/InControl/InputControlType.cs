// Replaces InControl's InputControlType: the gamepad controls the game binds actions to.
namespace InControl
{
    public enum InputControlType
    {
        None,
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        Action1, Action2, Action3, Action4,
        LeftBumper, RightBumper, RightTrigger,
        Start, Options
    }
}
