/*
 * Destroys its GameObject after DestroyIn seconds. It sets an optional AudioSource's volume at
 * start and keeps its pitch at Time.timeScale.
 */
using UnityEngine;

public class DestroyTime : MonoBehaviour {

	public float DestroyIn = 20;
	public AudioSource Volume; //Optional
	public float VolBoost;

	private float timer;
	void Start () {
		if(Volume!=null) Volume.volume = VolBoost;
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		if(timer>DestroyIn) {
			Destroy(this.gameObject);
		}

		if (Volume != null) {
			Volume.pitch=Time.timeScale;
		}
	}
}
