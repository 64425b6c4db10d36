using UnityEngine;
using UnityEngine.UI;
using Branevia.HorizonChase.UINavigation.Context;
using Branevia.HorizonChase.UINavigation.UIAction;

/// <summary>
/// View that allows the player to select a different language,
/// reloading the title scene when leaving after the language changed.
/// </summary>
public class LanguageView : MonoBehaviour 
{
	/// <summary>
	/// Toggle for English language.
	/// </summary>
	[SerializeField] private Toggle m_english;
	
	/// <summary>
	/// Toggle for Portuguese language.
	/// </summary>
	[SerializeField] private Toggle m_portuguese;
	
	/// <summary>
	/// Toggle for French language.
	/// </summary>
	[SerializeField] private Toggle m_french;
	
	/// <summary>
	/// Toggle for Spanish language.
	/// </summary>
	[SerializeField] private Toggle m_spanish;
	
	/// <summary>
	/// Toggle for German language.
	/// </summary>
	[SerializeField] private Toggle m_german;

	/// <summary>
	/// Toggle for Italian language.
	/// </summary>
	[SerializeField] private Toggle m_italian;

	/// <summary>
	/// Toggle for Japanese language.
	/// </summary>
	[SerializeField] private Toggle m_japanese;

	/// <summary>
	/// Toggle for ChineseSimplified language.
	/// </summary>
	[SerializeField] private Toggle m_chineseSimplified;

	/// <summary>
	/// Toggle for ChineseTraditional language.
	/// </summary>
	[SerializeField] private Toggle m_chineseTraditional;
	
	/// <summary>
	/// Toggle for Korean language.
	/// </summary>
	[SerializeField] private Toggle m_korean;
	
	/// <summary>
	/// The nav context.
	/// </summary>
	[SerializeField] private UINavContext m_navContext;
	
	/// <summary>
	/// The back button.
	/// </summary>
	[SerializeField] private GameObject m_backButton;
	
	/// <summary>
	/// The back to title button.
	/// </summary>
	[SerializeField] private GameObject m_backToTitleButton;

	/// <summary>
	/// Whether or not the player has switched the language on this customize session.
	/// </summary>
	private bool m_languageChanged;

	/// <summary>
	/// Unity's OnEnable.
	/// </summary>
	private void OnEnable()
	{
		// Language codes here must match those passed to SetLanguage by the toggle handlers.
		Toggle l_activeToggle = null;
		switch (TextLocalization.CurrentLanguage)
		{
		case "en": l_activeToggle = m_english; break;
		case "pt": l_activeToggle = m_portuguese; break;
		case "fr": l_activeToggle = m_french; break;
		case "de": l_activeToggle = m_german; break;
		case "es": l_activeToggle = m_spanish; break;
		case "it": l_activeToggle = m_italian; break;
		case "jp": l_activeToggle = m_japanese; break;
		case "cs": l_activeToggle = m_chineseSimplified; break;
		case "tw": l_activeToggle = m_chineseTraditional; break;
		case "kr": l_activeToggle = m_korean; break;
		// An unrecognised code leaves every toggle as it was and keeps the nav selection
		// unchanged.
		default: HDebug.LogError("Couldn't find language: " + TextLocalization.CurrentLanguage); break;
		}
		
		if (l_activeToggle != null)
		{
			// Turning the toggle on fires its change handler, which calls SetLanguage with the
			// current language; m_languageChanged is reset after this so the session starts
			// unchanged.
			l_activeToggle.isOn = true;
			// override UINavContext active UINavControl
			UINavControl l_control = l_activeToggle.GetComponent<UINavControl>();
			// The nav focus is moved onto the current language so controller input starts from it.
			m_navContext.SetActiveControl(l_control);
		}
		
		m_languageChanged = false;
		
		m_backButton.SetActive(true);
		m_backToTitleButton.SetActive(false);
		// This is recorded after the toggle is applied so the comparison in SetLanguage has a
		// baseline; the earlier SetLanguage call compares against the previous session's value.
		m_startingLanguage = TextLocalization.CurrentLanguage;
	}
	
	/// <summary>
	/// Called by Unity when the English toggle changes.
	/// </summary>
	/// <param name="p_value">Whether the toggle is on or off.</param>
	public void OnEnglishChange(bool p_value)
	{
		// Toggles in a group also report being switched off; only the newly selected one acts.
		if (!p_value)
		{
			return;
		}
		
		SetLanguage("en");
	}
	
	/// <summary>
	/// Called by Unity when the Portuguese toggle changes.
	/// </summary>
	/// <param name="p_value">Whether the toggle is on or off.</param>
	public void OnPortugueseChange(bool p_value)
	{
		if (!p_value)
		{
			return;
		}
		
		SetLanguage("pt");
	}
	
	/// <summary>
	/// Called by Unity when the French toggle changes.
	/// </summary>
	/// <param name="p_value">Whether the toggle is on or off.</param>
	public void OnFrenchChange(bool p_value)
	{
		if (!p_value)
		{
			return;
		}
		
		SetLanguage("fr");
	}
	
	/// <summary>
	/// Called by Unity when the Spanish toggle changes.
	/// </summary>
	/// <param name="p_value">Whether the toggle is on or off.</param>
	public void OnSpanishChange(bool p_value)
	{
		if (!p_value)
		{
			return;
		}
		
		SetLanguage("es");
	}
	
	/// <summary>
	/// Called by Unity when the German toggle changes.
	/// </summary>
	/// <param name="p_value">Whether the toggle is on or off.</param>
	public void OnGermanChange(bool p_value)
	{
		if (!p_value)
		{
			return;
		}
		
		SetLanguage("de");
	}

	/// <summary>
	/// Called by Unity when the Italian toggle changes.
	/// </summary>
	/// <param name="p_value">Whether the toggle is on or off.</param>
	public void OnItalianChange(bool p_value)
	{
		if (!p_value)
		{
			return;
		}
		
		SetLanguage("it");
	}

	/// <summary>
	/// Called by Unity when the Japanese toggle changes.
	/// </summary>
	/// <param name="p_value">Whether the toggle is on or off.</param>
	public void OnJapaneseChange(bool p_value)
	{
		if (!p_value)
		{
			return;
		}
		
		SetLanguage("jp");
	}

	/// <summary>
	/// Called by Unity when the ChineseSimplified toggle changes.
	/// </summary>
	/// <param name="p_value">Whether the toggle is on or off.</param>
	public void OnChineseSimplifiedChange(bool p_value)
	{
		if (!p_value)
		{
			return;
		}
		
		SetLanguage("cs");
	}
	
	/// <summary>
	/// Called by Unity when the ChineseTraditional toggle changes.
	/// </summary>
	/// <param name="p_value">Whether the toggle is on or off.</param>
	public void OnChineseTraditionalChange(bool p_value)
	{
		if (!p_value)
		{
			return;
		}

		SetLanguage("tw");
	}

	/// <summary>
	/// Called by Unity when the Korean toggle changes.
	/// </summary>
	/// <param name="p_value">Whether the toggle is on or off.</param>
	public void OnKoreanChange(bool p_value)
	{
		if (!p_value)
		{
			return;
		}

		SetLanguage("kr");
	}

	/// <summary>
	/// Called by Unity when the back button is pressed.
	/// </summary>
	public void OnButtonBack()
	{
		// Without a language change this does nothing here, leaving navigation back to other
		// handlers.
		if (m_languageChanged)
		{
			UserProfilePersistence.Instance.CommitProfile(false);
			// The title scene is reloaded so that text built in the old language is rebuilt.
			LoadingManager.LoadScene(EProjectScene.Title, 0f, false);
		}
	}
	
	/// <summary>
	/// The language the player started the customize session with, used to tell whether the language changed.
	/// </summary>
	private string m_startingLanguage;

	/// <summary>
	/// Sets the language.
	/// </summary>
	/// <param name="p_language">The language code string.</param>
	private void SetLanguage(string p_language)
	{
		// Choosing the starting language again clears the flag and restores the plain back button.
		m_languageChanged = !p_language.Equals(m_startingLanguage);
		m_backButton.SetActive(!m_languageChanged);
		m_backToTitleButton.SetActive(m_languageChanged);
		UserProfilePersistence.Instance.SetSelectedLanguage(p_language);
		TextLocalization.SelectLanguage(p_language);
	}
}
