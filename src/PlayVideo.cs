using UnityEngine;

public class PlayVideo : MonoBehaviour {

	// Use this for initialization
	public MovieTexture tex;
	public bool PlayMovie;
	bool last;
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Calls Play or Stop only when PlayMovie changes, not every frame.
		if (last!=PlayMovie) {
			last=PlayMovie;
			if (PlayMovie) {
				tex.Play();
			} else {
				tex.Stop();
			}
		}
	}
}
