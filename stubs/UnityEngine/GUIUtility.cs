// Part of the Unity engine stand-in: UnityEngine.GUIUtility (the clipboard is a value held in memory).
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
