/*
 * On Start, picks the font for the current TextLocalization language, which is the first matching
 * OverrideInfos entry or else DefaultFont. It assigns that font to each loaded Text whose font
 * ShouldOverride accepts, and logs how many changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageFontManager : MonoBehaviour 
{
	[System.Serializable] public struct LanguageFontInfo
	{
		public string Language;
		public Font FontOverride;
	}

	[Tooltip("This is the font all the texts will be set if there are no overrides.")]
	public Font DefaultFont;
	[Tooltip("Defines the list of overridden fonts for specific languages.")]
	public List<LanguageFontInfo> OverrideInfos;

	void Start()
	{
		UpdateFonts();
	}

	void UpdateFonts()
	{
		string language = TextLocalization.CurrentLanguage;
		Font targetFont = DefaultFont;
		for(int i = 0, overrideCount = OverrideInfos.Count; i < overrideCount; ++i)
		{
			if(OverrideInfos[i].Language.Equals(language))
			{
				targetFont = OverrideInfos[i].FontOverride;
				break;
			}
		}

		// A matching entry with no FontOverride leaves every Text unchanged.
		if(targetFont != null)
		{
			UnityEngine.UI.Text[] texts = Resources.FindObjectsOfTypeAll<UnityEngine.UI.Text>();
			int size = texts.Length, changed = 0;
			for(int i = 0; i < size; ++i)
			{
				UnityEngine.UI.Text text = texts[i];
				if(ShouldOverride(text.font))
				{
					text.font = targetFont;
					++changed;
				}
			}
			HDebug.Log(string.Format("[LanguageFontManager] Overridden {0} fonts out of {1} ", changed, size));
		}
	}

	bool ShouldOverride(Font p_font)
	{
		// Overrides only when the name has an underscore and its second part is not an integer:
		// "Arial_Bold" yes, "Font_400" and "Arial" no.
		string[] nameParts = p_font.name.Split(new char[] { '_' });
		if (nameParts.Length > 1)
		{
			int weight;
			if (!int.TryParse(nameParts[1], out weight))
			{
				return true;
			}
		}

		return false;
	}
}
