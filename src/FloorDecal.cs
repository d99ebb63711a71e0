/*
 * On its first frame, casts a ray straight down against Lays and, if it hits, places the object
 * 0.1 above that point facing down; with no hit it stays where it is.
 */
using UnityEngine;

public class FloorDecal : MonoBehaviour {
	public LayerMask Lays;
	bool start;
	void Start ()
	{
		start = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (start)
		{
			RaycastHit hit = new RaycastHit();
			Physics.Raycast(transform.position, Vector3.down * 100, out hit, Mathf.Infinity, Lays);
			if (hit.transform)
			{
				transform.eulerAngles = new Vector3(90f, 0, 0);
				Vector3 v = hit.point;
				v.y  += .1f;
				transform.position = v;
			}
			start = false;
		}
	}
}
