using UnityEngine;

/// <summary>
/// Runs in the editor as well; the Save toggle is reset to false on the next update.
/// </summary>
[ExecuteInEditMode]
public class saveanim : MonoBehaviour {
	public bool Save;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Save)
		{
			Save = false;
		}
	}
}
