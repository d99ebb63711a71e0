using UnityEngine;

/// <summary>
/// Debug spawner. Holding Space spawns one unit every frame, launched forward at 25 units/s.
/// </summary>
public class TestAISpawn : MonoBehaviour {

	public bool SpawnNow;
	public CompanyAI ai;

	// Update is called once per frame
	void Update () {
		if (SpawnNow || Input.GetKey(KeyCode.Space)) {
			ai.SpawnIndividual(transform.position, transform.rotation, transform.forward * 25);
			SpawnNow = false;
		}
	}
}
