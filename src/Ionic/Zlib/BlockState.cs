namespace Ionic.Zlib
{
    /// <summary>
    /// NeedMore is pinned at 0, so a cleared state reads as NeedMore.
    /// </summary>
    internal enum BlockState
    {
        NeedMore = 0,      // block not completed, need more input or more output
        BlockDone,         // block flush performed
        FinishStarted,     // finish started, need only more output at next deflate
        FinishDone         // finish done, accept no more input or output
    }
}
