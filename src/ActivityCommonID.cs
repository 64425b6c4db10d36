/// <summary>
/// Activity ids shared by several views (same numbers as ActivityID).
/// </summary>
public enum ActivityCommonID
{
    ThirdPayPackage = 25
}
