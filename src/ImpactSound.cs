/*
 * Plays one random clip on the first frame, but only if this object is among the first four
 * returned for the "impact" tag, unless limitsounds is off. After 0.25 s it clears its own tag so
 * later impacts can take a slot.
 */
using UnityEngine;

public class ImpactSound : MonoBehaviour {
 
	public AudioClip[] Sounds;
	bool tryplay;
	float timer;
	public bool limitsounds = true;
	
	void Start ()
	{
		tryplay = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		timer += Time.deltaTime; 
		if (timer > .25)
		{
			// −10000 keeps the timer from passing 0.25 again.
			timer = -10000;
			gameObject.tag = "Untagged";
		}
		if (tryplay)
		{
			tryplay = false;
			GameObject[] impacts = GameObject.FindGameObjectsWithTag("impact");
			bool pass = false;
			for (int i = 0; i < impacts.Length;i++)
			{
				if (!pass && impacts[i].transform == transform && i < 4)
				{
					pass = true;
				}
			}
			if (limitsounds == false)
			{
				pass = true;
			}
			if (pass)
			{
				GetComponent<AudioSource>().clip = Sounds[UnityEngine.Random.Range(0, Sounds.Length)];
				GetComponent<AudioSource>().Play();
			}

		}
	}
}
