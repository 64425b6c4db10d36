/// <summary>
/// Tells which of the config texts to show: the "_TD" (Traditional) ones when the game runs in
/// Chinese Traditional.
/// </summary>
public static class LanguageHelper
{
	public static bool IsTraditional()
	{
		return TextLocalization.CurrentLanguage == "tw";
	}
}
