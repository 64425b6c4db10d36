/*
 * Message sending a user's speed, travelled percentage and lateral offset as integers, tagged
 * COMMITCARSTATUS.
 */
using Protocols;

public class CommitCarStatusUp : HProtocol
{
    public long userID;
    public int speed;
    public int percentageTravelled;
    public int lateralOffset;

    public CommitCarStatusUp()
    {
        msgID = PackageType.COMMITCARSTATUS;
    }
}
