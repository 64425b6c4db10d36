/*
 * Defines the two states a button can report: pressed or released.
 */
namespace HNG
{
    public enum ButtonState
    {
        Pressed,
        Released
    }
}
