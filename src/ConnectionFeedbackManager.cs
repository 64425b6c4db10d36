using System;

/// <summary>
/// Connection feedback shown while the profile loads at start-up.
/// </summary>
public static class ConnectionFeedbackManager
{
    public static void ShowFullscreenFeedback()
    {
        throw new NotImplementedException();
    }

    public static void ReportConnectionResult(bool p_success)
    {
        throw new NotImplementedException();
    }
}
