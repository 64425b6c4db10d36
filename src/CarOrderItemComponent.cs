using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the race order list: nickname and position, marked for the player and for the car
/// that is speaking.
/// </summary>
public class CarOrderItemComponent : MonoBehaviour
{
	[SerializeField]
	private Text m_nickName;
	[SerializeField]
	private Text m_position;
	[SerializeField]
	private GameObject m_playerMark;
	[SerializeField]
	private GameObject m_voiceMark;

	/// <summary>
	/// p_position is the car's race position from 0, shown from 1.
	/// </summary>
	public void SetData(string p_nickName, int p_position, bool p_isPlayer, bool p_isVoice)
	{
		m_nickName.text = p_nickName;
		m_position.text = (p_position + 1).ToString();
		m_playerMark.SetActive(p_isPlayer);
		m_voiceMark.SetActive(p_isVoice);
	}
}
