using UnityEngine;

public class IsUseLocalConfig : MonoBehaviour {
    public bool IsLocal = false;

	// Use this for initialization
	void Start () {
        // Copies the Inspector flag into Resourcer on the first frame, so anything reading it
        // earlier sees the prior value.
        Resourcer.IsUseLocalConfig = IsLocal;
	}
	
}
