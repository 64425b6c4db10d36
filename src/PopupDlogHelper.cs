/// <summary>
/// The purchase funnel of the pay popups: shown, buy button pressed, bought.
/// </summary>
public static class PopupDlogHelper
{
    public static void PopupShow()
    {
        HSDKManager.DlogCustomEventFlow("popup_show", string.Empty, string.Empty, string.Empty);
    }

    public static void PopupBuy()
    {
        HSDKManager.DlogCustomEventFlow("popup_buy_btn", string.Empty, string.Empty, string.Empty);
    }

    public static void PopupBuySuccess()
    {
        HSDKManager.DlogCustomEventFlow("popup_buy_success", string.Empty, string.Empty, string.Empty);
    }
}
