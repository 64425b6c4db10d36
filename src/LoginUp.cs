/*
 * Client login request carrying a user id, name, avatar and car id.
 */
using Protocols;

public class LoginUp : HProtocol
{
    public long userID;
    public string name;
    public string avatar;
    public string carID;

    public LoginUp()
    {
        msgID = PackageType.LOGIN;
    }
}
