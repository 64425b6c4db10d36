/// <summary>
/// The revive package offered during a race when the fuel runs out: the revive package popup
/// (commodity 89010012), opened over the race.
/// </summary>
public class InGameRelivePackageView : RelivePackageView
{
}
