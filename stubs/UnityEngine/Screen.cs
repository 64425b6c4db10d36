// Part of the Unity engine stand-in: UnityEngine.Screen (a fixed 1280x720 landscape screen).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }
}
