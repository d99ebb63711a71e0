/*
 * Whenever CurrentAnim changes, plays a state on layer 0 from normalized time 0 and sets the
 * animator speed. With CrossFade set, PlayAnimationFrame receives Idle as fromclip, so the state
 * named after Idle is played.
 */
using UnityEngine;

public class MecTest : MonoBehaviour {

	public Animator Anim ;
	public AnimationClip[] Clips;
	public AnimationClip Idle;
	public int CurrentAnim;

	public float Speed;
	public bool CrossFade=true;
	private int last=-1;

	// Update is called once per frame
	void Update () {

		if(Clips.Length>0 && last!=CurrentAnim) {

			if(CrossFade)
			PlayAnimationFrame(Anim, Idle, Clips[CurrentAnim],0 , Speed);
			else PlayAnimationFrame(Anim, Clips[CurrentAnim], Clips[CurrentAnim],0 , Speed);

			last=CurrentAnim;
			Debug.Log("Animation is: "+Clips[CurrentAnim].name);
		}
	}

	/// <summary>
	/// Plays the state named after fromclip on layer 0 at normalized time `time`.
	/// </summary>
	public static void PlayAnimationFrame(Animator anim, AnimationClip fromclip, AnimationClip clip ,float time, float speed) {
		anim.Play( fromclip.name, 0 , time );
		anim.speed = speed;	
	}
}
