/*
 * Builds a thinned copy of this object's mesh by dropping triangles at random. Start passes the
 * mesh and Quality to RemovePolys, which wraps each vertex in a Vert and each group of three index
 * entries in a TriangleInfo linked back to its vertices. RemovePolys then marks triangles for
 * deletion at random and calls GenerateMesh. GenerateMesh clones the object one unit to the right
 * and gives the clone a mesh that holds all source vertices but only the unmarked triangles.
 */
using UnityEngine;
using System.Collections.Generic;
public class PolyReduce : MonoBehaviour {

	[System.Serializable]
	public class TriangleInfo
	{
		public List<Vert> Verts;
		public List<Vert> NewVerts;
		public List<int> ConnectedTriangles;
		public bool Delete;
	}

	[System.Serializable]
	public class Vert
	{
		public int id;
		public Vector3 Pos;
		public Vector2 uv;
		public Vector3 normal;
		public List<TriangleInfo> TrisLinks;
		public bool Delete;
	}

	public float Quality = 0.5f;

	public Vector3[] vertices;
	public Vector2[] uv;
	public Vector3[] normals;

	public int[] triangles;

	private List<Vert> vertsinfo;

	private List<TriangleInfo> trisinfo;

	public int SelectedVert;

	public int TotalVerts;

	public int VertReduction;


	public int[] tris;


	public int DeletedTris;

	void Start () {

		vertsinfo = new List<Vert>();
		trisinfo = new List<TriangleInfo>();



		RemovePolys(gameObject.GetComponent<MeshFilter>().mesh,Quality);
	}

	public void RemovePolys(Mesh mesh, float quality)
	{
		Instantiate(mesh);
		vertices = mesh.vertices;
		uv = mesh.uv;
		normals = mesh.normals;
		triangles = mesh.triangles;
		Debug.Log("verts: " + vertices.Length + " tris: " + triangles.Length + " uvs: " + uv.Length + " norms: " + normals.Length);

		int trimax = triangles.Length;


		trisinfo = new List<TriangleInfo>();

		for(int i = 0; i < vertices.Length; i++)
			{
			vertsinfo.Add(new Vert());
			vertsinfo[i].Pos = vertices[i];
			vertsinfo[i].id = i;

			// The uv and normals arrays are read at every vertex index, so each must be at least
			// as long as vertices.
			vertsinfo[i].uv = uv[i];
			vertsinfo[i].normal = normals[i];

			vertsinfo[i].TrisLinks = new List<TriangleInfo>();

			}

		// With 500 vertices and a TotalVerts of 300, VertReduction is 200.
		VertReduction = vertices.Length - TotalVerts;


		for(int i = 0; i < trimax; i+=3)
			{
					trisinfo.Add (new TriangleInfo());
					int cur = trisinfo.Count - 1;

				trisinfo[cur].Verts = new List<Vert>();
				trisinfo[cur].Verts.Add(vertsinfo[triangles[i + 0]]);
				vertsinfo[triangles[i + 0]].TrisLinks.Add(trisinfo[cur]);
				if((i+1) < triangles.Length)
					{
				trisinfo[cur].Verts.Add(vertsinfo[triangles[i + 1]]);
				vertsinfo[triangles[i + 1]].TrisLinks.Add(trisinfo[cur]);
					}
				if((i+2) < triangles.Length)
					{
				trisinfo[cur].Verts.Add(vertsinfo[triangles[i + 2]]);
				vertsinfo[triangles[i + 2]].TrisLinks.Add(trisinfo[cur]);
					}
			}

		for(int i = 0; i < trisinfo.Count; i++)
			{
					// Random.value lies between 0 and 1, so each triangle is marked with a chance
					// of about one minus quality: a quality of 0.5 drops roughly half the
					// triangles, and a quality of 1 drops none.
					if(((1f- Random.value)) > quality)
						{
						trisinfo[i].Delete = true;
						DeletedTris ++;
						}
			}

	
		GenerateMesh();
	}

	void GenerateMesh()
	{


		// Stepping by three visits triangles 0, 3, 6 and so on, and any vertex flagged Delete is
		// replaced by vertsinfo[0] in NewVerts.
		for(int n = 0; n < trisinfo.Count; n+=3)
			{
				trisinfo[n].NewVerts = new List<Vert>();
				for(int i = 0; i < trisinfo[n].Verts.Count; i++)
					{
					if(trisinfo[n].Verts[i].Delete)
						{
						trisinfo[n].NewVerts.Add(vertsinfo[0]);
						}
						else
						{
						trisinfo[n].NewVerts.Add(trisinfo[n].Verts[i]);
						}
						
					}

			}


		GameObject newobj = Instantiate(gameObject, transform.position + Vector3.right,transform.rotation);
		// Disabling the clone's script keeps its Start from running, so the clone does not reduce
		// its mesh and clone itself again.
		newobj.GetComponent<PolyReduce>().enabled = false;

		// These arrays are sized by the source vertex count, so the kept ids index them.
		Vector3[] cvvert = new Vector3[vertsinfo.Count] ;
		Vector3[] cvnorm = new Vector3[vertsinfo.Count] ;
		Vector2[] cvuv = new Vector2[vertsinfo.Count] ;

		// Only kept triangles get slots: 100 triangles with 40 marked give 180 indices.
		tris = new int[(trisinfo.Count - DeletedTris) * 3];

		int vcur = 0;
		for(int i = 0; i < vertsinfo.Count; i++)
			{
				cvvert[vcur]= vertsinfo[i].Pos;
				cvnorm[vcur] = vertsinfo[i].normal;
				cvuv[vcur] = vertsinfo[i].uv;
				// vcur stops at the last slot, which the last vertex fills.
				if(vcur < (cvvert.Length - 1))
					{
					vcur ++;
					}
			}

		int tcur = 0;

		for(int i = 0; i < trisinfo.Count; i ++)
			{
			if(!trisinfo[i].Delete)
			{
					// Kept triangles are packed in their original order, three vertex ids each.
					tris[tcur] = trisinfo[i].Verts[0].id ;
					tris[tcur + 1] = trisinfo[i].Verts[1].id ;
					tris[tcur + 2] = trisinfo[i].Verts[2].id ;
					tcur+= 3;
			}
			}

		Mesh newmesh = new Mesh();

		// The full source vertices are used, so the kept ids stay in range; the normals and uvs
		// are copied one per source vertex.
		newmesh.vertices = vertices;
		newmesh.normals = cvnorm;
		newmesh.uv = cvuv;

		newmesh.triangles = tris;
		// Tangents are computed from the copied normals and uvs, and RecalculateNormals then
		// replaces those normals.
		newmesh.RecalculateTangents();
		newmesh.RecalculateBounds();
		
		newmesh.RecalculateNormals();
		newobj.GetComponent<MeshFilter>().mesh = newmesh;

	}


	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		float s = 0.1f;
		Vector3 size = new Vector3( s,s,s);
		Vector3 pos = transform.position;
		Gizmos.DrawWireCube(pos,size);
	}

}
