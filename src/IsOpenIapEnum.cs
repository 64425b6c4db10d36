/// <summary>
/// Values of UserProfile.IsVip: Close (0) is not bought, anything above is bought.
/// </summary>
public static class IsOpenIapEnum
{
    public const int Close = 0;
}
