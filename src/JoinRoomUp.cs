using Protocols;

/// <summary>
/// starLevel and rank are the player's PK ladder level and mmr.
/// </summary>
public class JoinRoomUp : HProtocol
{
    public long userID;
    public byte type;
    public int starLevel;
    public int rank;
    public int pointLevel;

    public JoinRoomUp()
    {
        msgID = PackageType.JOINROOM;
    }
}
