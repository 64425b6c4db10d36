/// <summary>
/// Plain pair of an item id and a quantity.
/// </summary>
public class ItemDown {

	public int id;
	
	public int num;
	
}
