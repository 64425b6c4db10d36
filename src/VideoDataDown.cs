/// <summary>
/// One rewarded video the server offers, from /activity/get_new_video. A video id missing from
/// the list is not offered.
/// </summary>
public class VideoDataDown
{
    /// <summary>   The VideoIdentifier.   **/
    public int id;

    /// <summary>   How many times a day the video may be watched.   **/
    public int num;

    /// <summary>   How many watches earn the video car (carId).   **/
    public int span;

    /// <summary>   The car this video leads to, 0 for none.   **/
    public int carId;

    /// <summary>   Granted for each watch; null for none.   **/
    public FreeGiftResource award;

    /// <summary>   How many times the player has watched it today, as the server counts them.   **/
    public int times;
}
