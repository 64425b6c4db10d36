// Replaces the UniGif decoder: GIF frames and delays decoded with StbImageSharp into UnityEngine.Texture2D frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using StbImageSharp;
using UnityEngine;

public static class UniGif
{
    public class GifTexture
    {
        public Texture2D texture2d;
        public float delaySec;

        public GifTexture(Texture2D texture2d, float delaySec) { this.texture2d = texture2d; this.delaySec = delaySec; }
    }

    // loopCount: the NETSCAPE2.0 count (0 = for ever), 1 when the file has none (a GIF without it plays once).
    public static List<GifTexture> GetTextureList(byte[] bytes, out int loopCount, out int width, out int height,
        FilterMode filterMode = FilterMode.Bilinear, TextureWrapMode wrapMode = TextureWrapMode.Clamp, bool debugLog = false)
    {
        List<GifTexture> list = new List<GifTexture>();
        loopCount = 1; width = 0; height = 0;
        IEnumerator e = Decode(bytes, filterMode, wrapMode, list);
        while (e.MoveNext()) { }
        if (list.Count == 0) return null;
        loopCount = ReadLoopCount(bytes);
        width = list[0].texture2d.width;
        height = list[0].texture2d.height;
        if (debugLog) Debug.Log("UniGif: " + list.Count + " frames, " + width + "x" + height + ", loop " + loopCount);
        return list;
    }

    // Same as GetTextureList, one frame per step; the callback gets (frames, loopCount, width, height),
    // or (null, -1, 0, 0) when the bytes are not a GIF.
    public static IEnumerator GetTextureListCoroutine(MonoBehaviour mb, byte[] bytes, Action<List<GifTexture>, int, int, int> cb,
        FilterMode filterMode = FilterMode.Bilinear, TextureWrapMode wrapMode = TextureWrapMode.Clamp, bool debugLog = false)
    {
        List<GifTexture> list = new List<GifTexture>();
        IEnumerator e = Decode(bytes, filterMode, wrapMode, list);
        while (e.MoveNext()) yield return null;
        if (list.Count == 0)
        {
            if (cb != null) cb(null, -1, 0, 0);
            yield break;
        }
        int loop = ReadLoopCount(bytes);
        if (debugLog) Debug.Log("UniGif: " + list.Count + " frames, " + list[0].texture2d.width + "x" + list[0].texture2d.height + ", loop " + loop);
        if (cb != null) cb(list, loop, list[0].texture2d.width, list[0].texture2d.height);
    }

    private static IEnumerator Decode(byte[] bytes, FilterMode filterMode, TextureWrapMode wrapMode, List<GifTexture> list)
    {
        if (bytes == null || bytes.Length < 6 || Encoding.ASCII.GetString(bytes, 0, 3) != "GIF")
        {
            Debug.LogError("UniGif: this is not GIF data.");
            yield break;
        }
        IEnumerator<AnimatedFrameResult> frames;
        try { frames = ImageResult.AnimatedGifFramesFromStream(new MemoryStream(bytes), ColorComponents.RedGreenBlueAlpha).GetEnumerator(); }
        catch (Exception ex) { Debug.LogError("UniGif: " + ex.Message); yield break; }
        while (true)
        {
            try { if (!frames.MoveNext()) break; }
            catch (Exception ex) { Debug.LogError("UniGif: " + ex.Message); break; }
            AnimatedFrameResult f = frames.Current;
            Texture2D tex = new Texture2D(f.Width, f.Height);
            tex.LoadImage(EncodePng(f.Width, f.Height, f.Data));
            tex.filterMode = filterMode;
            tex.wrapMode = wrapMode;
            // A 0 delay is shown for 0.1 s, as browsers do.
            list.Add(new GifTexture(tex, f.DelayInMs > 0 ? f.DelayInMs / 1000f : 0.1f));
            yield return null;
        }
    }

    private static int ReadLoopCount(byte[] b)
    {
        byte[] tag = Encoding.ASCII.GetBytes("NETSCAPE2.0");
        for (int i = 0; i + tag.Length + 4 < b.Length; i++)
        {
            int k = 0;
            while (k < tag.Length && b[i + k] == tag[k]) k++;
            if (k == tag.Length && b[i + k] == 3 && b[i + k + 1] == 1) return b[i + k + 2] | (b[i + k + 3] << 8);
        }
        return 1;
    }

    // The engine stand-in's Texture2D takes pixels only through LoadImage, so each RGBA frame
    // (top row first) is wrapped as a plain PNG.
    private static byte[] EncodePng(int w, int h, byte[] rgba)
    {
        MemoryStream raw = new MemoryStream();
        using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            for (int y = 0; y < h; y++) { z.WriteByte(0); z.Write(rgba, y * w * 4, w * 4); }
        MemoryStream png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
        byte[] ihdr = new byte[13];
        BigEndian(ihdr, 0, (uint)w); BigEndian(ihdr, 4, (uint)h);
        ihdr[8] = 8; ihdr[9] = 6; // 8 bits, RGBA
        Chunk(png, "IHDR", ihdr);
        Chunk(png, "IDAT", raw.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    private static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] head = new byte[8];
        BigEndian(head, 0, (uint)data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
        s.Write(head, 0, 8);
        s.Write(data, 0, data.Length);
        uint crc = 0xFFFFFFFF;
        for (int i = 4; i < 8 + data.Length; i++)
        {
            crc ^= i < 8 ? head[i] : data[i - 8];
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        byte[] tail = new byte[4];
        BigEndian(tail, 0, ~crc);
        s.Write(tail, 0, 4);
    }

    private static void BigEndian(byte[] b, int at, uint v)
    {
        b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
    }
}
