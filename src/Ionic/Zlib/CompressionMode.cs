namespace Ionic.Zlib
{
    /// <summary>
    /// Compress is 0, so a default CompressionMode compresses.
    /// </summary>
    public enum CompressionMode
    {
        /// <summary>
        /// Indicates whether the ZlibStream will compress or decompress.
        /// </summary>
        Compress,

        /// <summary>
        /// Indicates whether the ZlibStream will compress or decompress.
        /// </summary>
        Decompress
    }
}
