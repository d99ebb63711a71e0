/*
 * Removes triangles one by one from a copy of this object's mesh. Start clones the object one unit
 * to the right unless Copy is already set, then stores the copy's vertices and one Triangle per
 * index entry. Setting DeleteTri drops the three entries at CurrentTri times three and rebuilds
 * the copy's mesh from the entries that remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class LodGen : MonoBehaviour {

	[System.Serializable]
	public class Triangle
	{
		public int Vert;
		public List<Triangle> Connected;
	}

	private List<Triangle> tris;

	private Vector3[] vert;

	public int CurrentTri;

	public bool DeleteTri;

	public GameObject Copy;

	private Mesh mymesh;

	// Use this for initialization
	void Start () {

		if(!Copy)
		{
		Copy = Instantiate(gameObject, transform.position + Vector3.right,transform.rotation);
		// The script on the clone is disabled so that its Start never runs and the clone does not
		// copy itself again.
		Copy.GetComponent<LodGen>().enabled = false;
		}
		mymesh = Copy.GetComponent<MeshFilter>().mesh;

		vert = mymesh.vertices;
		int[] totris = mymesh.triangles;

		tris = new List<Triangle>();


		for(int n = 0; n < totris.Length; n++)
			{
			tris.Add(new Triangle());
			tris[tris.Count - 1].Vert = totris[n];
			}
	}

	// Update is called once per frame
	void Update () {

		if(DeleteTri)
			{
			DeleteTri = false;
			DeleteTris(CurrentTri);
			GenerateNewMesh();
			}
	}

	void GenerateNewMesh()
	{
		Mesh newmesh = new Mesh();

		newmesh.vertices = vert;

		int[] newtri = new int[tris.Count];

		for(int n = 0; n < tris.Count; n++)
			{
			newtri[n] = tris[n].Vert;
			}

		newmesh.triangles = newtri;
		newmesh.RecalculateTangents();
		newmesh.RecalculateBounds();
		newmesh.RecalculateNormals();
		Copy.GetComponent<MeshFilter>().mesh = newmesh;

	}

	void DeleteTris(int id)
	{

		// Triangle id starts at entry id * 3, so for an id of 7 the removal starts at entry 21.
		int id3 = Mathf.RoundToInt(id * 3);
		tris.RemoveAt(id3);
		tris.RemoveAt(id3);
		tris.RemoveAt(id3);

	}
}
