/// <summary>
/// The SIM card operator that HSDKManager.GetSimCardOperator reports.
/// </summary>
public enum GAME_OPERATOR
{
    CHINAMOBILE = 1,
}
