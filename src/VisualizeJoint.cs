using UnityEngine;

[ExecuteInEditMode]
public class VisualizeJoint : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	//OnDrawGizmos : Implement this OnDrawGizmos if you want to draw gizmos that are also pickable and always drawn.
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere (transform.position, .01f);
		// Iterating a Transform visits only direct children, so each joint draws one line per
		// child.
		foreach (Transform trans in transform)
		{
			Gizmos.DrawLine(transform.position, trans.position);
		}
	}
}
