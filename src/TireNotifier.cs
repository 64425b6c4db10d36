using System;
using UnityEngine;

/// <summary>
/// One tire of a car view; knows whether the tire is on curb or dirt.
/// </summary>
public class TireNotifier : MonoBehaviour
{
	public bool IsAtDirt
	{
		get { throw new NotImplementedException(); }
	}
}
