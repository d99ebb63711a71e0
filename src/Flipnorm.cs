using UnityEngine;
using System.Linq;
[ExecuteInEditMode]
public class Flipnorm : MonoBehaviour {
	
	public bool FlipNormals = false;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (FlipNormals) {
			FlipNorms();
			FlipNormals = false;
		}
	
	}
	
	/// <summary>
	/// Despite its name, this mirrors the U texture coordinates horizontally and leaves the normals
	/// alone.
	/// </summary>
	void FlipNorms() {
		// Reading .mesh gives this renderer its own mesh copy, so the shared asset is not changed.
		Mesh mesh = (transform.GetComponent("MeshFilter") as MeshFilter).mesh;
		mesh.uv = mesh.uv.Select(o => new Vector2(1 - o.x, o.y)).ToArray();
	}
}
