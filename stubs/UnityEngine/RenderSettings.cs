// Part of the Unity engine stand-in: the scene's render settings, held as values.
namespace UnityEngine
{
    public sealed class RenderSettings : Object
    {
        public static bool fog { get; set; }
    }
}
