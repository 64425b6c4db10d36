/*
 * An UPDATECARSTATUS protocol message that holds an array of member car statuses.
 */
using Protocols;

public class UpdateCarStatusDown : HProtocol
{
    public MembersCarStatus[] membersCarStatus;

    public UpdateCarStatusDown()
    {
        msgID = PackageType.UPDATECARSTATUS;
    }
}
