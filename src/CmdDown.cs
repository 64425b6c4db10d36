/// <summary>
/// Reply of a game server call: code 0 is success, msg the error text, data the payload. Public
/// fields are filled by LitJson from the reply, so names must match the keys.
/// </summary>
public class CmdDown<T>
{
    public int code;

    public string msg;

    public T data;
}
