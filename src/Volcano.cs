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
			// Random.value can return exactly 1, which would index one past the end; an empty
			// SpawnPoints array also fails here.
			int spawnid = (int)(Random.value * SpawnPoints.Length);
			GameObject obj = Instantiate(Lava, SpawnPoints[spawnid].position, SpawnPoints[spawnid].rotation) as GameObject;
			// stimer starts at zero, so the first lava drops on the first frame, then every
			// SpawnTime seconds.
			stimer = SpawnTime;
		}
	}
}
