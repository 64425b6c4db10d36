/// <summary>
/// Codes for the analytics item flow (HSDKManager.DlogItemFlow).
/// </summary>
public static class HDlogDefine
{
    public enum ItemFlowMBehavior
    {
        InGameUse = 1,
    }

    public enum ItemFlowMGetReson
    {
        NitroUseInGame = 1,
    }

    public enum ItemFlowMUseResult
    {
        Success = 1,
    }
}
