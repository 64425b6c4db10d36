// Part of the Unity engine stand-in: a sprite is a rectangle of a texture with a pivot in pixels.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Sprite() { }

        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Vector2 pivot { get; internal set; }
    }
}
