// Part of the Unity engine stand-in: a 3D text mesh holds its text.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }
}
