using UnityEngine;

/// <summary>
/// Bakes every child MeshFilter into one mesh on Combined; the source children are hidden so only
/// the merged result renders.
/// </summary>
public class CombineUnitMeshes : MonoBehaviour {
    public Transform Combined;
    public bool Combine;
    public bool CombineOnce;

    private MeshFilter[] meshs;
	private bool once;
	private CombineInstance[] com;
	private Mesh merged;
	public Matrix4x4[] obs;
	// Use this for initialization
	void Start () {
		if (!Combined) {
            Combined = transform;
        }
        // Combined's own filter holds the result, so it is no source.
        meshs = System.Array.FindAll(GetComponentsInChildren<MeshFilter>(), m => m.transform != Combined);
        for (int i=0;i<meshs.Length;i++) {
            meshs[i].gameObject.SetActive(false);
        }

		com=new CombineInstance[meshs.Length];
		obs=new Matrix4x4[meshs.Length];
        once=true;
		for (int i=0;i<meshs.Length;i++) {
            com[i].mesh = meshs[i].mesh;
            com[i].transform = meshs[i].transform.localToWorldMatrix;
            meshs[i].gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
        // Combine rebuilds every frame; CombineOnce rebuilds a single time and clears itself.
        if (Combine || CombineOnce) {
            CombineOnce = false;
            for (int i = 0; i < meshs.Length; i++) {
                // Matrices are refreshed before each rebuild so moved children land at their
                // current world pose, in Combined's space as its transform is applied on top.
                com[i].transform = Combined.worldToLocalMatrix * meshs[i].transform.localToWorldMatrix;
            }
            // A fresh mesh is assigned before combining so the previous merge is not appended to;
            // the merge it replaces is destroyed.
            if (merged) Destroy(merged);
            Combined.GetComponent<MeshFilter>().mesh = merged = new Mesh();
            Combined.GetComponent<MeshFilter>().mesh.CombineMeshes(com);
        }
	}
}
