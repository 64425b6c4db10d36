/*
 * Initialises TextLocalization in Awake and, when a user profile exists, selects "tw"; the
 * IsTraditional choice is overwritten before SelectLanguage runs.
 */
using UnityEngine;

public class LocalizationInitializer : MonoBehaviour
{
	void Awake()
	{
		TextLocalization.Init();

		if(UserProfilePersistence.Instance.UserProfile != null)
		{
			string language;
			if(LanguageHelper.IsTraditional())
			{
				language = "tw";
			}
			else
			{
				language = "cs";
			}
            // force language to Chinese Traditional for all game.
            language = "tw";
            TextLocalization.SelectLanguage(language);
        }
	}
}
