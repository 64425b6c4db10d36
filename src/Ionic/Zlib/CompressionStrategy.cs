namespace Ionic.Zlib
{
    /// <summary>
    /// Values are explicit and match zlib's own strategy numbers 0 to 2; renumbering breaks that
    /// match.
    /// </summary>
    public enum CompressionStrategy
    {
        /// <summary>
        ///  The default compression strategy; use this value when in doubt.
        /// </summary>
        Default = 0,

        /// <summary>
        ///   Use the filtered compression strategy for data produced by a filter (or predictor). 
        /// </summary>
        Filtered = 1,

        /// <summary>
        ///   Use the Huffman-only compression strategy to force Huffman encoding only (no
        ///   Lempel-Ziv match).
        /// </summary>
        HuffmanOnly = 2,
    }
}
