using UnityEngine;

public class EnableFrames : MonoBehaviour {

	public GameObject Part;
	public int EnableAt=10;
	public PartielRender PartScript;
	private int fcounter;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		// This counts frames, not time. The part activates on frame EnableAt+1, and then this
		// script turns itself off.
		fcounter++;
		if(fcounter>EnableAt)
		{
			Part.SetActive(true);
			PartScript.enabled=true;

			enabled=false;
		}
	}
}
