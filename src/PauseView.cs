using UnityEngine;

/// <summary>
/// Pause menu view that sends each button and toggle to its PauseController.
/// </summary>
public class PauseView : BaseView {


	[SerializeField] private GameObject m_retry_button;
	[SerializeField] private GameObject m_quit_button;
	[SerializeField] private GameObject m_control_button;

	// The controller associated with this view.
	protected PauseController m_controller { get { return base.m_controller as PauseController; } }

	protected override void OnEnable() {
		base.OnEnable();
	}

	protected override void OnDisable() {

		base.OnDisable();
	}

	public void SetRetryButtonActive(bool isActive) {

		m_retry_button.SetActive(isActive);
	}

	public void SetQuitButtonActive(bool isActive) {
		
		m_quit_button.SetActive(isActive);

	}

	public void SetControlButtonActive(bool isActive) {

		// The controls button is optional in the prefab, unlike the retry and quit buttons.
		if (m_control_button != null) {
			m_control_button.SetActive (isActive);
		}
	}

	// On sound click.
	public void OnToggleSoundOn() {
		
		m_controller.OnToggleSound(true);
	}

	// On sound click.
	public void OnToggleSoundOff() {

		m_controller.OnToggleSound(false);
	}

	// On effects click.
	public void OnToggleEffectsOn() {

		m_controller.OnToggleEffects(true);
	}

	// On effects click.
	public void OnToggleEffectsOff() {

		m_controller.OnToggleEffects(false);
	}

	// On resume click.
	public void OnResumeClick() {

		m_controller.OnResumeClick();
	}

	// On retry click.
	public void OnRetryClick() {

		m_controller.OnRetryClick();
	}

	// On controls click.
	public void OnControlsClick() {

		m_controller.OnControlsClick();
	}

	// On quit click.
	public void OnQuitClick() {

		m_controller.OnQuitClick();
	}
}
