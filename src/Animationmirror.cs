/*
 * At start, moves each listed bone onto its mirror bone and parents it there; each late frame,
 * sets its local position to MirrorLocalStartPos plus OffSet.
 */
using UnityEngine;
using System.Collections.Generic;

public class Animationmirror : MonoBehaviour {

	[System.Serializable]
	public class BoneMirror{
	public Transform Mybone;
	public Transform BoneToMirror;
		
		
	public Vector3 MyLocalStartPos;
	
	public Vector3 MirrorLocalStartPos;
	
		
	public Vector3 MyLocalStartRot;
	
	public Vector3 MirrorLocalStartRot;
	
	public Vector3 OffSet;
	}
	
	public List<BoneMirror> Bones;
	void Start () {
		
		for(int i = 0;i<Bones.Count;i++){
		
		Vector3 temppos;
		
		//Store my local start pos
			temppos = Bones[i].Mybone.localPosition;
			// Assigning parent keeps world position, so the local position stored after parenting
			// comes out at about zero.
			Bones[i].Mybone.position = Bones[i].BoneToMirror.position;
			//set parent
			Bones[i].Mybone.parent =  Bones[i].BoneToMirror;
			//Get local start pos after parenting to mirror bone
			Bones[i].MyLocalStartPos = Bones[i].Mybone.localPosition;
		}
		
	}
	
	void Update () {
		
	}
	
	/// <summary>
	/// LateUpdate runs after animation is applied, so this placement overrides animated bone
	/// positions.
	/// </summary>
	void LateUpdate(){
		
		for(int i = 0;i<Bones.Count;i++){
			
			Bones[i].Mybone.localPosition = Bones[i].MirrorLocalStartPos;
			Bones[i].Mybone.localPosition +=Bones[i].OffSet;
		}
		
	}
}
