/*
 * Scales every child particle system by ScaleSize, together with its renderer's length and
 * velocity scales, always from the values captured in Awake so repeated SetScale calls do not
 * compound.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleScaler : MonoBehaviour
{
	public float ScaleSize = 1.0f;
	
	List <float> initialSizes = new List<float> ();
	
	void Awake () 
	{
		ParticleSystem[] systems = gameObject.GetComponentsInChildren<ParticleSystem> ();
		
		foreach (ParticleSystem system in systems)
		{
			ParticleSystemRenderer renderer = system.GetComponent <ParticleSystemRenderer> ();

			if (renderer) 
			{
				initialSizes.Add (renderer.lengthScale);
				initialSizes.Add (renderer.velocityScale);
			}
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		SetScale ();
	}
	
	public void SetScale()
	{
		int count = 0;

		ParticleSystem[] systems = gameObject.GetComponentsInChildren<ParticleSystem> ();
		
		foreach (ParticleSystem system in systems)
		{
			system.transform.localScale = new Vector3 (ScaleSize, ScaleSize, ScaleSize);

			ParticleSystemRenderer renderer = system.GetComponent <ParticleSystemRenderer> ();
			
			if (renderer) {
				// initialSizes holds two entries per renderer in the order Awake found them, so
				// this step relies on the same children being present in the same order.
				renderer.lengthScale = initialSizes [count++] * ScaleSize;
				renderer.velocityScale = initialSizes [count++] * ScaleSize;
			}
		}
	}
}
