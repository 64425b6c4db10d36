namespace Protocols
{
    /// <summary>
    /// One car's position in UpdateCarStatusDown, as ints scaled by one million (like
    /// CommitCarStatusUp).
    /// </summary>
    public class MembersCarStatus
    {
        public long userID;
        public int speed;
        public int percentageTravelled;
        public int lateralOffset;
    }
}
