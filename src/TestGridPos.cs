/*
 * Debug helper that each frame finds this object's UnitGrid cell and draws a line to that cell's
 * position, plus red lines to each connected cell.
 */
using UnityEngine;

public class TestGridPos : MonoBehaviour {

	public int mygridpoint;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		mygridpoint = UnitGrid.GetGridPosition (transform.position);

		Vector2 pos = UnitGrid.TheGrid [mygridpoint].Position;
		// Grid positions are 2D, with y used as world z; lines are drawn at this object's height.
		Vector3 pos2 = new Vector3 (pos.x, transform.position.y, pos.y);
		Debug.DrawLine (transform.position, pos2);
		for (int i = 0; i < UnitGrid.TheGrid [mygridpoint].Connections.Length; i++) {
			pos = UnitGrid.TheGrid [UnitGrid.TheGrid [mygridpoint].Connections [i]].Position;
			 pos2 = new Vector3 (pos.x, transform.position.y, pos.y);
			Debug.DrawLine (transform.position, pos2, Color.red);
		}
	}
}
