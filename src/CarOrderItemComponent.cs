using System;
using UnityEngine;

/// <summary>
/// One row of the race order list: nickname and position, marked for the player and for the car
/// that is speaking.
/// </summary>
public class CarOrderItemComponent : MonoBehaviour
{
	public void SetData(string p_nickName, int p_position, bool p_isPlayer, bool p_isVoice)
	{
		throw new NotImplementedException();
	}
}
