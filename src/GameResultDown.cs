/*
 * Protocol message of per-member results, its msgID set to GAMERESULT.
 */
using Protocols;

public class GameResultDown : HProtocol
{
    public MembersResult[] membersResult;

    public GameResultDown()
    {
        msgID = PackageType.GAMERESULT;
    }
}
