using UnityEngine;

public class Volcano : MonoBehaviour {
	public GameObject Lava;
	public Transform[] SpawnPoints;
	float stimer;
	public float SpawnTime = 100f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		stimer -= Time.deltaTime;
		if(stimer <= 0f){
			// Random.value can return exactly 1, so the index is capped at the last spawn point;
			// an empty SpawnPoints array fails here.
			int spawnid = Mathf.Min((int)(Random.value * SpawnPoints.Length), SpawnPoints.Length - 1);
			GameObject obj = Instantiate(Lava, SpawnPoints[spawnid].position, SpawnPoints[spawnid].rotation);
			// stimer starts at zero, so the first lava drops on the first frame, then every
			// SpawnTime seconds.
			stimer = SpawnTime;
		}
	}
}
