/// <summary>
/// Reply data of the free gift request. No caller reads a field of it yet.
/// </summary>
public class FreeGiftDown
{
}
