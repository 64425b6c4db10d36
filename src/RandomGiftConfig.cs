/// <summary>
/// Config row for a random gift: id, CD value and award id.
/// </summary>
public class RandomGiftConfig
{
	public int Id;

	public int CD;

	public int AwardId;
}
