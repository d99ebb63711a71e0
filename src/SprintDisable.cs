/*
 * Each frame, copies the custom key bindings onto a FirstPersonController's movement flags and
 * limits sprinting. Sprint is off while the AnimateGun on the referenced transform reports aiming
 * or while EnableSprint is unset. SlowWalk cuts walk speed to 60% of the speed read at Start.
 */
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;

public class SprintDisable : MonoBehaviour {
	public Transform AnimateGun;
	public bool EnableSprint;
	public bool SlowWalk;
	float LastWalk;
	// Use this for initialization
	void Start () {
		FirstPersonController fp = GetComponent<FirstPersonController>();
		// Read once, so SlowWalk always scales the original speed and does not compound frame
		// after frame.
		LastWalk = fp.m_WalkSpeed;
	}
	
	// Update is called once per frame
	void Update () {
		AnimateGun a = AnimateGun.GetComponent<AnimateGun>();
		FirstPersonController fp = GetComponent<FirstPersonController>();
		if (a.Aiming || !EnableSprint)
		{
			fp.EnableSprint = false;
		}
		else
		{
			fp.EnableSprint = true;
		}
		if (SlowWalk)
		{
			fp.m_WalkSpeed = LastWalk * .6f;
		}
		else
		{
			fp.m_WalkSpeed = LastWalk;
		}
		//Controls
		if (Input.GetKey(CustomControl.MoveForward))
		{
			fp.MoveForward = true;
		}
		else
		{
			fp.MoveForward = false;
		}
		if (Input.GetKey(CustomControl.MoveBackWard))
		{
			fp.MoveBackward = true;
		}
		else
		{
			fp.MoveBackward = false;
		}
		if (Input.GetKey(CustomControl.MoveBackWard))
		{
			fp.MoveBackward = true;
		}
		else
		{
			fp.MoveBackward = false;
		}
		if (Input.GetKey(CustomControl.MoveRight))
		{
			fp.MoveRight = true;
		}
		else
		{
			fp.MoveRight = false;
		}
		if (Input.GetKey(CustomControl.MoveLeft))
		{
			fp.MoveLeft = true;
		}
		else
		{
			fp.MoveLeft = false;
		}
		// Holding sprint while moving backward leaves Sprint as it was.
		if (Input.GetKey(CustomControl.Sprint))
		{
			if (!fp.MoveBackward)
			{
				fp.Sprint = true;
			}
		}
		else
		{
			fp.Sprint = false;
		}
	}
}
