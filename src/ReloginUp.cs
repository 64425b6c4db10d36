/*
 * Relogin message carrying the user ID, tagged PackageType.RELOGIN.
 */
using Protocols;

public class ReloginUp : HProtocol
{
    public long userID;

    public ReloginUp()
    {
        msgID = PackageType.RELOGIN;
    }
}
