/// <summary>
/// The prize the server picked for a turntable spin.
/// </summary>
public class StartTurntableDown
{
    public int goodsId;

    public string goodsName;

    public int goodsNum;

    public int goodsType;
}
