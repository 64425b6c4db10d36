/*
 * MonoBehaviour whose Start and Update are both empty.
 */
using UnityEngine;

public class IUpgradeInfo : MonoBehaviour
{

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}
}
