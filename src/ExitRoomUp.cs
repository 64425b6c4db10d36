/*
 * An exit-room request whose constructor sets msgID to PackageType.EXITROOM.
 */
using Protocols;

public class ExitRoomUp : HProtocol
{
    public long userID;

    public ExitRoomUp()
    {
        msgID = PackageType.EXITROOM;
    }
}
