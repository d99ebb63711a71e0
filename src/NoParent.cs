using UnityEngine;

public class NoParent : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Detaches on start so the object no longer follows its spawner's transform.
		transform.parent = null;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
