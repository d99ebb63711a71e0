using UnityEngine;

public class FreezRotation : MonoBehaviour {

	public AnimationClip[] Animations;
	public Animator anim;

	private AnimationClip last;
	public bool freeze;
	Quaternion locrot;
	Vector3 pos;
	public bool FreezePositionOnly;
	Vector3 poss;

	// Use this for initialization
	void Start () {
		// Local position and rotation are captured once as the rest pose.
		poss=transform.localPosition;
		locrot = transform.localRotation;
	}
	
	// Update is called once per frame
	void Update () {

		// Only x and z are pinned, so the animation can still move the object vertically.
		if(FreezePositionOnly){
			Vector3 vv=poss;
			vv.y=transform.localPosition.y;
			transform.localPosition=vv;
		}
	}

	void LateUpdate(){

		if(FreezePositionOnly){
			Vector3 vv=poss;
			vv.y=transform.localPosition.y;
			transform.localPosition=vv;
		}

		if(!FreezePositionOnly){



			// This reads animator layer 1, so the Animator needs at least two layers.
			AnimatorClipInfo[] clipInfo = anim.GetCurrentAnimatorClipInfo (1); 
			
			for(int i=0;i<clipInfo.Length;i++){
				// The freeze decision is made only when the playing clip changes. freeze is true
				// if the clip is in Animations.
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
				Vector3 vvv=transform.eulerAngles;
			
				if(pos==new Vector3(0,0,0)) pos=transform.position;
			
				// While frozen, only yaw is kept. Pitch and roll are cleared in world space.
				vvv.z=0;
				vvv.x=0;
				transform.eulerAngles=vvv;
			
			
			}		else{
				transform.localRotation=locrot;
				pos=new Vector3(0,0,0);
			}
		}
	}
}
