/*
 * Covers the screen while loading and turns off menu navigation until disabled. When showing is
 * enabled, after one second active it dims the background and shows the connection icon, once.
 */
using Branevia.HorizonChase.UINavigation.Context;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanelView : MonoBehaviour 
{
	[SerializeField] private Image m_bg;
	[SerializeField] private GameObject m_conectIcon;

	private float m_timeSinceStart = 0.0f;
	private const float SHOW_CONNECT_TIME = 1.0f;
	private bool m_showAnim = true;

	void OnEnable()
	{
		if (UINavContextManager.Instance != null)
		{
			UINavContextManager.Instance.SetActive(false);
		}
		m_timeSinceStart = 0.0f;
		m_bg.color = new Color32(0, 0, 0, 0);
		m_conectIcon.SetActive(false);
	}

	void OnDisable()
	{

		if (UINavContextManager.Instance != null)
		{
			UINavContextManager.Instance.SetActive(true);
		}
	}

	public void Init(bool showConnet = true)
	{
		// Not reset in OnEnable, so the value persists across later enables.
		m_showAnim = showConnet;
	}

	void Update()
	{
		if (m_showAnim && m_timeSinceStart < SHOW_CONNECT_TIME)
		{
			m_timeSinceStart += Time.deltaTime;

			if (m_timeSinceStart >= SHOW_CONNECT_TIME)
			{
				m_bg.color = new Color32(0, 0, 0, 120);
				m_conectIcon.SetActive(true);
			}
		}
	}
}
