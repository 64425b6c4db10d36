// Replaces DotNetZip's Ionic.Zlib.GZipStream string helpers (and the WELDENEX_* pair) with gzip over System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Ionic.Zlib
{
    /// <summary>
    /// Static here, with only string helpers; DotNetZip's GZipStream is a Stream subclass that
    /// wraps another stream for reading or writing.
    /// </summary>
    public static class GZipStream
    {
        public static byte[] CompressString(string s) { return CompressBuffer(Encoding.UTF8.GetBytes(s)); }

        public static string UncompressString(byte[] compressed) { return Encoding.UTF8.GetString(UncompressBuffer(compressed)); }

        private static byte[] CompressBuffer(byte[] b)
        {
            using MemoryStream ms = new MemoryStream();
            using (System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionLevel.Optimal, true)) gz.Write(b, 0, b.Length);
            return ms.ToArray();
        }

        private static byte[] UncompressBuffer(byte[] compressed)
        {
            using System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(new MemoryStream(compressed), System.IO.Compression.CompressionMode.Decompress);
            using MemoryStream output = new MemoryStream();
            gz.CopyTo(output);
            return output.ToArray();
        }

        // The profile's text form on the wire: UTF-8 JSON, gzip, then Base64.
        public static string WELDENEX_CompressString(string s) { return Convert.ToBase64String(CompressString(s)); }

        public static string WELDENEX_GZipDecompressString(string base64) { return UncompressString(Convert.FromBase64String(base64)); }
    }
}
