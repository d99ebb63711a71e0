using UnityEngine;

public class Poshand : MonoBehaviour {

	// Use this for initialization
	public Transform HeadPos;
	public Transform HandPos;
	public float right=0.3f;
	public float down=0.3f;
	public Transform Forearm;
	public Transform Hand;
	public float ArmLength=1;
	void Start () {
		// Detached so the position set each frame is not moved again by a former parent.
		transform.parent=null;
	
	}
	
	// Update is called once per frame
	void Update () {

		// Places this object down and to the right of the head, along the head's own axes.
		transform.position=HeadPos.position;
		transform.position-=HeadPos.up*down;
		transform.position+=HeadPos.right*right;


	}
}
