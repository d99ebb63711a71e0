using UnityEngine;

public class JointLook : MonoBehaviour {
	public Transform Target;
	Quaternion last;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// Slerping from the stored rotation at rate 8 per second smooths the turn; the look points
		// away from Target.
		transform.rotation = Quaternion.Slerp(last, Quaternion.LookRotation(transform.position - Target.position), 8f * Time.deltaTime);
		last = transform.rotation;
	}
}
