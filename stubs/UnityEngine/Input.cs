// Part of the Unity engine stand-in: UnityEngine.Input (keys pressed through EngineHost.PressKey for one frame, or held
// down through EngineHost.HoldKey until ReleaseKey; a tap through EngineHost.Tap; no accelerometer).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
        internal static readonly HashSet<int> s_MouseDown = new HashSet<int>();
        internal static readonly HashSet<int> s_MouseUp = new HashSet<int>();
        internal static Vector3 s_MousePosition = Vector3.zero;

        // The host has no accelerometer: Unity reports zero then.
        public static Vector3 acceleration => Vector3.zero;
        public static Vector3 mousePosition => s_MousePosition;

        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);
        public static bool GetKey(KeyCode key) => s_KeysDown.Contains(key) || s_KeysHeld.Contains(key);
        public static bool GetMouseButtonDown(int button) => s_MouseDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => s_MouseUp.Contains(button);

        // Unity's default "Horizontal"/"Vertical" keyboard axes, read raw (no sensitivity/gravity smoothing).
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.LeftArrow, KeyCode.A, KeyCode.RightArrow, KeyCode.D);
                case "Vertical": return Axis(KeyCode.DownArrow, KeyCode.S, KeyCode.UpArrow, KeyCode.W);
                default: throw new ArgumentException("Input Axis " + axisName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            }
        }

        private static float Axis(KeyCode neg, KeyCode altNeg, KeyCode pos, KeyCode altPos)
        {
            float v = 0f;
            if (GetKey(pos) || GetKey(altPos)) v += 1f;
            if (GetKey(neg) || GetKey(altNeg)) v -= 1f;
            return v;
        }

        internal static void PressKey(KeyCode key) => s_KeysDown.Add(key);

        // A held key goes down on the next frame and stays down until released.
        internal static void HoldKey(KeyCode key)
        {
            if (s_KeysHeld.Add(key)) s_KeysDown.Add(key);
        }

        internal static void ReleaseKey(KeyCode key) => s_KeysHeld.Remove(key);

        internal static void Tap(Vector3 screenPoint)
        {
            s_MousePosition = screenPoint;
            s_MouseDown.Add(0);
        }

        // Called by the player loop at the end of each frame: presses last one frame.
        internal static void EndFrame()
        {
            s_KeysDown.Clear();
            s_MouseUp.Clear();
            // A tap's pointer goes up the frame after it went down.
            if (s_MouseDown.Remove(0)) s_MouseUp.Add(0);
            s_MouseDown.Clear();
        }
    }
}
