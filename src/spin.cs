using UnityEngine;

/// <summary>
/// Turns the object 2 degrees around Y every half second, about 4 degrees per second, in steps.
/// </summary>
public class spin : MonoBehaviour {
	float timer;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		if (timer > .5f)
		{
			timer = 0;
			Vector3 e = transform.eulerAngles;
			e.y += 2;
			transform.eulerAngles = e;
		}


	}
}
