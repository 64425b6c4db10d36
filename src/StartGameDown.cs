/*
 * A protocol message with no content beyond its STARTGAME message id.
 */
using Protocols;

public class StartGameDown : HProtocol
{
    public StartGameDown()
    {
        msgID = PackageType.STARTGAME;
    }
}
