namespace Protocols
{
    /// <summary>
    /// One player's outcome in GameResultDown; result above 0 is a win.
    /// </summary>
    public class MembersResult
    {
        public long userID;
        public int result;
    }
}
