using UnityEngine;

/// <summary>
/// K toggles the first audio source and C the second, on key release.
/// </summary>
public class EnableKey : MonoBehaviour {
	public AudioSource Ob;
	public AudioSource Ob2;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp(KeyCode.K))
		{
			Ob.enabled = !Ob.enabled;
		}
		if (Input.GetKeyUp(KeyCode.C))
		{
			Ob2.enabled = !Ob2.enabled;
		}
	}
}
