using UnityEngine;

public class PositionRoom : MonoBehaviour {

	// Use this for initialization
	public Transform Player;	
	public float YOff;
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		Vector3 pos=Player.position;
		pos.y+=YOff;
		// Follows the player each frame, raised by YOff.
		transform.position=pos;
	}
}
