/// <summary>
/// One news page from /activity/get_news. Its fields are read by NewsSlotComponent.SetData, which is
/// not written yet.
/// </summary>
public class GetNews_Down
{
}
