/*
 * Turns calls on this component's instance methods into static events, so any listener can
 * subscribe by class name without a reference to the component; each method raises only the event
 * matching its own name.
 */
using UnityEngine;

public class EventManager : MonoBehaviour {

	public delegate void ClickAction();
    public static event ClickAction Jump;
    public static event ClickAction DodgeRight;
	public static event ClickAction DodgeLeft;
    public static event ClickAction GunShot;
    public static event ClickAction TurnLeft;
    public static event ClickAction TurnRight;
    public static event ClickAction Death_1;
	public static event ClickAction Death_2;

	
	
	public void jump() {
		
		// Checked because invoking an event with no subscribers throws; every other raiser repeats
		// this check.
		if (Jump != null) {
			Jump();
		}
	}
	public void dodgeRight(){
		
		if (DodgeRight != null) {
			DodgeRight();
		}
	}
	public void dodgeLeft(){
		
		if (DodgeLeft != null) {
			DodgeLeft();
		}
	}
	public void gunShot(){
		
		if (GunShot != null) {
			GunShot();
		}
	}
	public void turnLeft(){
		
		if (TurnLeft != null) {
			TurnLeft();
		}
	}
	public void turnRight(){
		
		if (TurnRight != null) {
			TurnRight();
		}
	}
	
	public void death_1(){
		
		if (Death_1 != null) {
			Death_1();
		}
	}
	
	public void death_2(){
		
		if (Death_2 != null) {
			Death_2();
		}
	}
}
