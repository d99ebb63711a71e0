using UnityEngine;

[ExecuteInEditMode]
public class WaterLight : MonoBehaviour {

	public Light MyLight;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// This runs in edit mode too, so DayNightCycle must provide the colour there as well.
		MyLight.color=DayNightCycle.CurrentSkyHor;
	}
}
