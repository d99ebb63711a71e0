/*
 * Copies the CompanyAI's UnitMoveSpeed and seeds a counter from FrameOffset at start; Update does
 * nothing.
 */
using UnityEngine;

public class AILimit : MonoBehaviour {

	public int FrameProcess = 5;	
	public int FrameOffset = 1;
	int counter;
	float unitrun;
	public bool DistanceBased;
	public CompanyAI myai;
	bool stop;
	
	public Transform Cam;
	
	void Start () {
		unitrun=myai.UnitMoveSpeed;
		
		counter=FrameOffset;
	}
	
	void Update () {
	}
}
