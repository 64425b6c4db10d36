using UnityEngine;

public class DestroyInSeconds : MonoBehaviour {

    public float Duration = 2.0f;

    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    // Destroys the object once the remaining time drops below zero; Duration is consumed, so
	    // it is not reusable.
	    Duration -= Time.deltaTime;
        if(Duration < 0)
        {
            Destroy(gameObject);
        }
	}
}
