/*
 * A ping message with no fields of its own, so its body is empty.
 */
using Protocols;

public class PingUp : HProtocol
{
    public PingUp()
    {
        msgID = PackageType.PING;
    }
}
