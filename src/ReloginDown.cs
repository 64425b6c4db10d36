/*
 * Relogin message carrying an error code, tagged PackageType.RELOGIN.
 */
using Protocols;

public class ReloginDown : HProtocol
{
    public int errCode;

    public ReloginDown()
    {
        msgID = PackageType.RELOGIN;
    }
}
