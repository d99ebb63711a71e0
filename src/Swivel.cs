using UnityEngine;

public class Swivel : MonoBehaviour {

	// Use this for initialization
	public Transform Cam;
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 rot=transform.eulerAngles;
		// Yaw is set to the negated camera yaw while the other axes are kept.
		rot.y=-Cam.eulerAngles.y;
		transform.eulerAngles=rot;
	}
}
