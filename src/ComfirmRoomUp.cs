/*
 * Message carrying a user id, tagged with PackageType.COMFIRMROOM when constructed.
 */
using Protocols;

public class ComfirmRoomUp : HProtocol
{
    public long userID;

    public ComfirmRoomUp()
    {
        msgID = PackageType.COMFIRMROOM;
    }
}
