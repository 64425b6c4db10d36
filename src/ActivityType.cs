/// <summary>
/// Activity template ids of the package popups (same numbers as ActivityID).
/// </summary>
public static class ActivityType
{
    public const int firstPopup = (int)ActivityID.FirstPackage;

    public const int furyPopup = (int)ActivityID.FuryPackage;

    public const int royalPopup = (int)ActivityID.RoyalPackage;

    public const int enzoPopup = (int)ActivityID.EnzoPackage;

    public const int UrgentGift = (int)ActivityID.WorthPackage;
}
