using UnityEngine;
[ExecuteInEditMode]
public class SphereOcclude : MonoBehaviour {
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// This runs in edit mode as well, so shaders that read these globals update while the
		// sphere is moved in the editor.
		Shader.SetGlobalVector("SpherePos",transform.position);
		// Half the x scale serves as the radius, which assumes the object is scaled evenly.
		Shader.SetGlobalFloat("SphereScale",transform.localScale.x/2);
	}
}
