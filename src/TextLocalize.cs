using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the localized text of its key on the Text of the same object.
/// </summary>
public class TextLocalize : MonoBehaviour
{
	public string key;

	private void OnEnable()
	{
		OnLocalize();
	}

	public void OnLocalize()
	{
		if (string.IsNullOrEmpty(key))
			return;
		Text text = GetComponent<Text>();
		if (text != null)
			text.text = TextLocalization.Localize(key);
	}
}
