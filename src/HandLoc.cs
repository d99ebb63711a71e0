using UnityEngine;

/// <summary>
/// Holds joint references only; it has no behaviour of its own.
/// </summary>
public class HandLoc : MonoBehaviour {
	public Transform ControllerPos;
	public Transform HandJoint;
	public Transform ForeArmJoint;
	public Transform ShoulderJoint;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
