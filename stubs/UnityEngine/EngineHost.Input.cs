// Part of the Unity engine stand-in: the host's keyboard and pointer entry point.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        // The key reads as pressed (Input.GetKeyDown) during the next frame only; call it between frames.
        public static void PressKey(KeyCode key) => Input.PressKey(key);

        // The key reads as held (Input.GetKey, the axes) from the next frame until ReleaseKey.
        public static void HoldKey(KeyCode key) => Input.HoldKey(key);
        public static void ReleaseKey(KeyCode key) => Input.ReleaseKey(key);

        // A tap at the screen point (Input.mousePosition): mouse button 0 goes down during the next frame, up the frame after.
        public static void Tap(Vector3 screenPoint) => Input.Tap(screenPoint);
    }
}
