/*
 * Instantiates DudeToSpawn here on each enable and destroys that instance on disable.
 */
using UnityEngine;

public class SpawnDudeView : MonoBehaviour {

	public GameObject DudeToSpawn;
	public GameObject Spawned;

	void OnEnable(){
		Spawned = Instantiate (DudeToSpawn,transform.position,transform.rotation);
	}

	void OnDisable(){
		Destroy(Spawned);
	}
}
