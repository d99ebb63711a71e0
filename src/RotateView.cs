using UnityEngine;

/// <summary>
/// Turns this object to face a fixed yaw relative to Head, redone after large head turns.
/// </summary>
public class RotateView : MonoBehaviour {
	public Transform Head;
	private int DR=0;
	void Start () {
		CorrectView();
	}
	
	// Update is called once per frame
	float last;
	void LateUpdate () {
		// Re-aligns only when Head's yaw has turned by more than 160 degrees since the last
		// correction, taking the short way round 0/360.
		if(Mathf.Abs(Mathf.DeltaAngle(last,Head.eulerAngles.y))>160)
			CorrectView();
	}
	void CorrectView(){
		Vector3 ang = transform.eulerAngles;
		ang.y = Head.transform.eulerAngles.y-90;
		transform.eulerAngles = ang;
		last =Head.transform.eulerAngles.y;
	}
}
