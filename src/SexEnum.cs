/// <summary>
/// Values of the account's sex (from the social login's gender).
/// </summary>
public enum SexEnum
{
    Female = 2,
}
