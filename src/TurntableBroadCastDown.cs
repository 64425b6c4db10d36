/// <summary>
/// One "player won prize" line of the turntable broadcast.
/// </summary>
public class TurntableBroadCastDown
{
    public string userId;

    public string nickName;

    public int goodsId;

    public string goodsName;
}
