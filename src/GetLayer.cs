using UnityEngine;

public class GetLayer : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Logs the numeric layer of this object so it can be set in LayerMask fields.
		Debug.Log("Ground layer is "+(transform.gameObject.layer));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
