using Branevia.HorizonChase.UINavigation.Context;

/// <summary>
/// The revive package offered during a race when the fuel runs out: the revive package popup
/// (commodity 89010012), opened over the race, which it holds until the player buys or closes it.
/// </summary>
public class InGameRelivePackageView : RelivePackageView
{
    // As the fuel offer (OutOfFuelBuyPanel._ShowBuy), it also takes the navigation (the pause's Escape) from the race.
    private void OnEnable()
    {
        TimeManager.Pause(true);
        if (UINavContextManager.Instance)
            UINavContextManager.Instance.SetActive(false);
    }

    private void OnDestroy()
    {
        TimeManager.Unpause();
        if (UINavContextManager.Instance)
            UINavContextManager.Instance.SetActive(true);
    }
}
