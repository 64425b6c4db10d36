using System;
using UnityEngine;

/// <summary>
/// Super nitro that lasts through a triggered endless prop group, until the given track
/// percentage at the group's end.
/// </summary>
public class NitroGroupBuff : MonoBehaviour
{
	public void Init(float p_endPercentage)
	{
		throw new NotImplementedException();
	}
}
