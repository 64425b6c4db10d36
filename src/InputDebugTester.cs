using UnityEngine;

public class InputDebugTester : MonoBehaviour {

	Vector3 m_startPosition;
	public string AxisName = "Horizontal";
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		float inputAxis = Input.GetAxis(AxisName);

		Vector3 initPoint = this.transform.position + new Vector3(0,0,5);
		// Draws 100 rays stacked 0.001 apart vertically so the axis bar reads as a thick line in
		// the Scene view.
		for (int i = 0; i < 100; i++) {
			Debug.DrawRay(initPoint + new Vector3(0,i*.001f,0),Vector3.right*inputAxis,Color.red);
		}
	}
}
