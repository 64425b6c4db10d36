using Protocols;

/// <summary>
/// errCode 0 or less is success; frameDelta is the server's frame time in milliseconds.
/// </summary>
public class LoginDown : HProtocol
{
    public int errCode;
    public int frameDelta;

    public LoginDown()
    {
        msgID = PackageType.LOGIN;
    }
}
