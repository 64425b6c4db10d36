public class HNetPlayerData
{
    public string userID;
    public string userName;

    public string carID;
    public int carLevel;
    public string avatar;

    /// <summary>
    /// 1-based position in the room roster.
    /// </summary>
    public int index;
    public bool isTeamer;

    // transient data, will not be send to server

    public float speed;
    public float percentageTravelled;
    public float lateralOffset;
}
