using UnityEngine;

/// <summary>
/// While the animation plays, rebuilds the mesh every frame so it appears fixed to ModelTarg
/// instead of this object's own transform.
/// </summary>
public class BoneAssign : MonoBehaviour {

	public MeshFilter rend;
	public MeshFilter target;
	public Transform ModelTarg;
	private GameObject newtrans;
	private Mesh lastMesh;
	public Vector3[] Vpossave;

	public Animation anim;

	// Use this for initialization
	void Awake () {

		// Vertex positions are saved once from a copy, so each frame starts again from the
		// original pose and offsets do not add up.
		Vpossave = Instantiate(rend.sharedMesh).vertices;

		newtrans = new GameObject("NEWTRANS");
		newtrans.transform.position = transform.position;
		newtrans.transform.rotation = transform.rotation;
		newtrans.transform.parent = transform.parent;

	
	}
	
	// Update is called once per frame
	void LateUpdate () {


		if(anim.isPlaying)
			{

		newtrans.transform.position = ModelTarg.position;
		newtrans.transform.rotation = ModelTarg.rotation;
		
		Vector3 MoveBy = newtrans.transform.localPosition - transform.localPosition;
		
		// A new mesh is created every frame; the previous one is destroyed once replaced.
		Mesh cur = Instantiate(rend.sharedMesh);
		Vector3[] V3s = cur.vertices;
		
		for(int i = 0; i < V3s.Length; i++)
			{
				Vector3 wsp = ModelTarg.TransformPoint (Vpossave[i]);
				Vector3 wsp2 = transform.TransformPoint (Vpossave[i]);
				// The offset is taken in world space and turned into local coordinates.
				V3s[i] = Vpossave[i] + transform.InverseTransformVector(wsp - wsp2);
			}
		
		cur.vertices = V3s;
				cur.RecalculateBounds();
		if (lastMesh) Destroy(lastMesh);
		rend.sharedMesh = lastMesh = cur;
		}
	}
}
