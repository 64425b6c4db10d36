/// <summary>
/// Controller slot of RaceSelectionView; the view keeps a reference and calls nothing on it.
/// </summary>
public class RaceSelectionController
{
}
