/*
 * Places itself where the target was one ReactionTime interval earlier, caps its local x at MaxX,
 * and sets local z from how far x lies below MaxX.
 */
using UnityEngine;

public class AIBlocker : MonoBehaviour {

	public Transform TargetDefend;
	Vector3 startpos;
	public float MaxX = 0.4f;
	
	public float ReactionTime = 0.2f;
	
	float reacttimer;
	Vector3 previous;
	Vector3 current;
	// Use this for initialization
	void Start () {
		current = TargetDefend.position;
		startpos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		
		reacttimer+=Time.deltaTime;
		
		if(reacttimer>=ReactionTime){
			reacttimer=0;
			previous=current;
			current=TargetDefend.position;
		}
		
		transform.position = previous;
		
		Vector3 temp = transform.localPosition;
		
		if(temp.x>MaxX)
			temp.x=MaxX;
		
		// With MaxX 0.4 and x 0.0, z ends 0.2 behind its start.
		temp.z = startpos.z-(MaxX-temp.x)*0.5f;
		
		transform.localPosition = temp;
	}
	
	
	
}
