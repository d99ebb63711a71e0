using UnityEngine;

/// <summary>
/// Shows the first-person weapon view only while a player character exists, or when Test is set.
/// </summary>
public class FPSActivation : MonoBehaviour {

    public static bool FpsModeActive; //Is the game FPS mode active
    public Transform FpsAnimator; //FPs animator
    public static bool roundover;

    public bool Test;
    
	
	// Use this for initialization
	void Start () {
        FpsModeActive = true;
        roundover = false;
	}
	
	// Update is called once per frame
	void Update () {
        // Once the round is over, the view is left in whatever state it had.
        if (roundover == false)
        {
            if (PlayerControl.Dude != null || Test == true)
            {
                FpsAnimator.gameObject.SetActive(true);
            }
            else
            {
                FpsAnimator.gameObject.SetActive(false);
            }
        }

	}
}
