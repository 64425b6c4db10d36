/*
 * Server reply to a join-room request, tagged with the JOINROOM message id.
 */
using Protocols;

public class JoinRoomDown : HProtocol
{
    public int errCode;
    public int roomID;

    public JoinRoomDown()
    {
        msgID = PackageType.JOINROOM;
    }
}
