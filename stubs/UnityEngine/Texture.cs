// Part of the Unity engine stand-in: textures hold their size and, once an image is loaded, its RGBA pixels; nothing is drawn.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public Texture() { }

        public int width { get; internal set; }
        public int height { get; internal set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        // RGBA bytes, 4 per pixel, bottom row first as Unity orders pixels.
        internal byte[] pixels;

        public Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must not be negative");
            this.width = width;
            this.height = height;
            this.format = format;
            pixels = new byte[width * height * 4];
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        // Decodes PNG or JPG bytes and takes their size; on bad data it returns false and keeps the texture as it was.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult image;
            try { image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (image == null || image.Data == null) return false;
            int row = image.Width * 4;
            byte[] flipped = new byte[image.Data.Length];
            for (int y = 0; y < image.Height; y++)
                Buffer.BlockCopy(image.Data, y * row, flipped, (image.Height - 1 - y) * row, row);
            width = image.Width;
            height = image.Height;
            format = TextureFormat.RGBA32;
            pixels = flipped;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        internal bool created;

        public RenderTexture() { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        // Nothing is rendered, so creating the texture only marks it as created.
        public bool Create()
        {
            created = true;
            return true;
        }

        public void Release() => created = false;
    }
}
