namespace Ionic.Zlib
{
    /// <summary>
    /// Describes how to flush the current deflate operation.
    /// </summary>
    /// <remarks>
    /// The different FlushType values are useful when using a Deflate in a streaming application.
    /// </remarks>
    public enum FlushType
    {
        /// <summary>
        /// The order matches zlib flush codes, None 0 through Finish 4.
        /// </summary>
        None,
        Partial,
        Sync,
        Full,
        Finish
    }
}
