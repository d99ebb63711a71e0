/*
 * Each frame sets the position to (5,5,5), with the axis coordinate scaled by sin of time.
 */
using UnityEngine;

public class MB_ExampleMover : MonoBehaviour {
	public int axis = 0;
	
	void Update () {
		Vector3 pos = new Vector3(5f,5f,5f);
		pos[axis] *= Mathf.Sin(Time.time);
		transform.position = pos;
	}
}
