// Part of the Unity engine stand-in: a group of UI elements that share an opacity.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
