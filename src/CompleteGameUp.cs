/*
 * Message of a user id and a reason byte, tagged COMPLETEGAME when constructed.
 */
using Protocols;

public class CompleteGameUp : HProtocol
{
    public long userID;
    /// <summary>A PKCompleteReason.</summary>
    public byte reason;

    public CompleteGameUp()
    {
        msgID = PackageType.COMPLETEGAME;
    }
}
