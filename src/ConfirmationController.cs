/// <summary>
/// Controller of the in-race confirmation panel (retry or quit).
/// </summary>
public class ConfirmationController : BaseController
{
    protected override string m_path
    {
        get { return "Confirmation"; }
    }
}
