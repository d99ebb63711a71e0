using UnityEngine;

public class DisableAtStart : MonoBehaviour {
	
	int counter=0;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		counter++;
		// The object is switched off, children included, after 12 updated frames, so it stays
		// active only briefly at load.
		if(counter>12){
			gameObject.SetActiveRecursively(false);
		}
	}
}
