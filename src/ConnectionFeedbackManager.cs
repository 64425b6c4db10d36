using System;

/// <summary>
/// Connection feedback shown while the profile loads at start-up: the loading mask over the screen,
/// then a hint when the connection failed.
/// </summary>
public static class ConnectionFeedbackManager
{
    public static void ShowFullscreenFeedback()
    {
        HUIManager.Instance.ShowLoadingMask();
    }

    public static void ReportConnectionResult(bool p_success)
    {
        HUIManager.Instance.ShowLoadingMask(false);
        if (!p_success)
        {
            HHintPanel.Show(TextLocalization.Localize("need_net"));
        }
    }
}
