/*
 * An UPDATEROOM protocol message that holds an array of member infos.
 */
using Protocols;

public class UpdateRoomDown : HProtocol
{
    public MembersInfo[] members;

    public UpdateRoomDown()
    {
        msgID = PackageType.UPDATEROOM;
    }
}
