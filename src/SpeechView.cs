/*
 * Shows a short text in a left or right speech bubble and hides it again on its own. Both public
 * entry points fill the chosen bubble's text, activate it and play its pop-up animation forward.
 * They then start HideMessage, which waits two seconds, plays the same animation backward and
 * deactivates the bubble. One second later it clears IsShowingMessage, so a message keeps the flag
 * true for about three seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Branevia.HorizonChase.UINavigation;
using Branevia.HorizonChase.UINavigation.Context;

public class SpeechView : BaseView
{
	/// <summary>
	/// Yields null when the base controller is not a SpeechController; both display methods call
	/// into it, so they need it to be one.
	/// </summary>
	protected SpeechController m_controller
	{
		get
		{
			return base.m_controller as SpeechController;
		}
	}

	public bool IsShowingMessage { get; private set; }

	[SerializeField]
	private UIAnimationComponent m_leftSpeech;

	[SerializeField]
	private UIAnimationComponent m_rightSpeech;

	[SerializeField]
	private Text m_txtLeft;

	[SerializeField]
	private Text m_txtRight;


	public void DisplayMessage(string p_key)
	{
		ShowMessage(p_key, m_controller.GetSpeechSide(p_key));
		// Set after the bubble is started so callers polling the flag see true while it is up;
		// HideMessage resets it.
		IsShowingMessage = true;
	}
		
	public void RallyDisplayMessage(string word)
	{
		ShowRallyMessage(word, m_controller.GetRamdon());
		IsShowingMessage = true;
	}

	private void ShowRallyMessage(string word, SpeechController.SpeechSide p_speechSide)
	{
		switch (p_speechSide)
		{
		case SpeechController.SpeechSide.Left:
			m_txtLeft.text = word;

			m_leftSpeech.gameObject.SetActive(true);
			m_leftSpeech.PlayForward1x("pop_up_in");
			break;
		case SpeechController.SpeechSide.Right:
			m_txtRight.text = word;

			m_rightSpeech.gameObject.SetActive(true);
			m_rightSpeech.PlayForward1x("pop_up_in");
			break;
		}
		StartCoroutine(HideMessage(p_speechSide));
	}

	private void ShowMessage(string p_key, SpeechController.SpeechSide p_speechSide)
	{
		// The key itself becomes the bubble text; no lookup is done on it.
		string message = string.Empty;
		message = p_key;

		switch (p_speechSide)
		{
		case SpeechController.SpeechSide.Left:
			m_txtLeft.text = message;

			m_leftSpeech.gameObject.SetActive(true);
			m_leftSpeech.PlayForward1x("pop_up_in");
			break;
		case SpeechController.SpeechSide.Right:
			m_txtRight.text = message;

			m_rightSpeech.gameObject.SetActive(true);
			m_rightSpeech.PlayForward1x("pop_up_in");
			break;
		}
		StartCoroutine(HideMessage(p_speechSide));
	}

	IEnumerator HideMessage(SpeechController.SpeechSide p_speechSide)
	{
		yield return new WaitForSeconds(2f);

		switch (p_speechSide)
		{
		case SpeechController.SpeechSide.Left:
			m_leftSpeech.PlayBackward1xAndDeactivate("pop_up_in");
			break;
		case SpeechController.SpeechSide.Right:
			m_rightSpeech.PlayBackward1xAndDeactivate("pop_up_in");
			break;
		}

		// The extra second lets the backward animation finish before the flag reports the bubble
		// gone.
		yield return new WaitForSeconds(1f);
		IsShowingMessage = false;
	}

}
