using UnityEngine;

public class DisableCols : MonoBehaviour {
	int dis=0;
	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    // Destroys its GameObject on the 11th Update.
	    dis++;
	    if (dis>10){
	        Destroy(gameObject);
	    }
	}
}
