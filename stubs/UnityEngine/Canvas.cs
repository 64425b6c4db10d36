// Part of the Unity engine stand-in: the root of a UI tree.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }
    }
}
