/*
 * A protocol message with the STARTGAME id that carries one user id.
 */
using Protocols;

public class StartGameUp : HProtocol
{
    public long userID;

    public StartGameUp()
    {
        msgID = PackageType.STARTGAME;
    }
}
