/*
 * In FreezePositionOnly mode it pins local x and z to their start values in both Update and
 * LateUpdate, while y moves freely. Otherwise LateUpdate reads the clips on animator layer 1.
 * While one of the Animations plays, it zeroes the world x and z rotation and keeps the yaw;
 * otherwise it restores the start local rotation.
 */
using UnityEngine;

public class FreezRotation : MonoBehaviour {

	public AnimationClip[] Animations;
	public Animator anim;

	private AnimationClip last;
	public bool freeze;
	Quaternion locrot;
	Vector3 pos;
	public bool FreezePositionOnly;
	Vector3 startLocalPos;

	// Use this for initialization
	void Start () {
		startLocalPos=transform.localPosition;
		locrot = transform.localRotation;
	}
	
	// Update is called once per frame
	void Update () {

		if(FreezePositionOnly){
			Vector3 pinned=startLocalPos;
			pinned.y=transform.localPosition.y;
			transform.localPosition=pinned;
		}
	}

	void LateUpdate(){

		if(FreezePositionOnly){
			Vector3 pinned=startLocalPos;
			pinned.y=transform.localPosition.y;
			transform.localPosition=pinned;
		}

		if(!FreezePositionOnly){



			AnimatorClipInfo[] clipInfo = anim.GetCurrentAnimatorClipInfo (1); 
			
			for(int i=0;i<clipInfo.Length;i++){
				// Membership is rechecked only when the clip changes, so freeze keeps its value
				// while the same clip plays.
				if(clipInfo[i].clip!=last){
					last=clipInfo[i].clip;
					freeze=false;
					
					for(int j=0;j<Animations.Length;j++){
						
						if(clipInfo[i].clip==Animations[j])
						{
							freeze=true;
						}
					}
				}
			}
		
		
			

		
			if(freeze)
			{
				Vector3 euler=transform.eulerAngles;
			
				if(pos==new Vector3(0,0,0)) pos=transform.position;
			
				euler.z=0;
				euler.x=0;
				transform.eulerAngles=euler;
			
			
			}		else{
				transform.localRotation=locrot;
				pos=new Vector3(0,0,0);
			}
		}
	}
}
