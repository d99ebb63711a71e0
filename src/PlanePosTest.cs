/*
 * Measures testob's offset from this object along its forward, right and up axes, and draws a ray
 * from testob back along forward onto this object's plane.
 */
using UnityEngine;
[ExecuteInEditMode]
public class PlanePosTest : MonoBehaviour {

	public Transform testob;
	
	public float size=5;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		
		if(testob!=null){
			float dist=Vector3.Distance(transform.position,testob.transform.position);
			
			float forwardDist=Vector3.Dot(testob.transform.position-transform.position,transform.forward);
			float rightDist=Vector3.Dot(testob.transform.position-transform.position,transform.right);
			float upDist=Vector3.Dot(testob.transform.position-transform.position,transform.up);
			
			Debug.DrawRay(testob.transform.position,-transform.forward*forwardDist);
			
			
			// Maps the right and up offsets into 0 to 1 across a square of side size, so rightDist
			// 2.5 with size 5 gives 1.
			Vector2 osMap=new Vector2((rightDist/size)+0.5f,(upDist/size)+0.5f);
			
		}
		
	}
}
