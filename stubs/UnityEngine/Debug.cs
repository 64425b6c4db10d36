// Part of the Unity engine stand-in: UnityEngine.Debug (log lines go to standard output; drawing is a renderer's job).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static void Write(object message) => Console.Out.WriteLine(message == null ? "Null" : message.ToString());

        public static void Log(object message) => Write(message);
        public static void LogWarning(object message) => Write(message);
        public static void LogError(object message) => Write(message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
