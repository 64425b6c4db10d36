/// <summary>
/// Controller of the on-screen driving controls of the HUD.
/// </summary>
public class ControlsController : BaseController
{
    protected override string m_path
    {
        get { return "HUD/Controls"; }
    }
}
