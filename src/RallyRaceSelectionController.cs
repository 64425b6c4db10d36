/// <summary>
/// Controller slot of RallyRaceSelectionView; the view keeps a reference and calls nothing on it.
/// </summary>
public class RallyRaceSelectionController
{
}
