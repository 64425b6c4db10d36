/// <summary>
/// Activity template ids of the member offers (same numbers as ActivityID).
/// </summary>
public static class Activities
{
    public const int PlatinumMember = (int)ActivityID.PlatinumMember;
}
