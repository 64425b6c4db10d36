// Part of the Unity engine stand-in: a font without glyph data, so no character is ever in its texture.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { }

        public Font(string name)
        {
            this.name = name;
        }

        // There is no font texture to render glyphs into here.
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }

        // Like Unity for a character that is not in the font texture: false and an empty info.
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = default(CharacterInfo);
            return false;
        }
    }

    public struct CharacterInfo
    {
        public int advance { get; set; }
    }
}
