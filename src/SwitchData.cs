/// <summary>
/// One entry of the activity switch list; templateId is a ChannelSwitchType.
/// </summary>
public class SwitchData
{
    public int templateId;

    public bool status;
}
