/// <summary>
/// A race buff. Value is the buff amount (a car id for BuffType.Car); Description is a format
/// string that takes it.
/// </summary>
public class BuffConfig
{
    public int BuffId;
    public BuffType Type;
    public float Value;
    public string Description;
}
