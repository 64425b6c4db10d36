namespace Protocols
{
    /// <summary>
    /// One player of a room roster (UpdateRoomDown.members). isTeamer above 0 means same team.
    /// </summary>
    public class MembersInfo
    {
        public long userID;
        public string name;
        public string carID;
        public int carLevel;
        public string avatar;
        public int isTeamer;
    }
}
