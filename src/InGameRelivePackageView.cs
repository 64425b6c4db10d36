/// <summary>
/// The revive package offered during a race when the fuel runs out: the revive package popup
/// (commodity 89010012), opened over the race, which it holds until the player buys or closes it.
/// </summary>
public class InGameRelivePackageView : RelivePackageView
{
    private void OnEnable()
    {
        TimeManager.Pause(true);
    }

    private void OnDestroy()
    {
        TimeManager.Unpause();
    }
}
