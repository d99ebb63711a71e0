/*
 * Bakes a per-cell brightness texture in the editor. Update draws the grid outline and places
 * PlaneOb at the object, 200 units lower unless ShowDebug is set. When GenerateMap is ticked it
 * runs CreateGride once. CreateGride lays out length×Width sample points and marks the border
 * cells as outside. It then lights each point from every outside point it has a clear line to and
 * writes the result into a new texture on PlaneOb.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
[ExecuteInEditMode]
public class OcclusionMapGen : MonoBehaviour {
	
	public bool GenerateMap=false;
	public int length=16;
	public int Width=16;
	
	public float LightAmount=0.2f;
	
	
	
	public Texture2D Map;
	
	public float CubeSize=0.25f;
	
	public bool ShowDebug=false;
	
	public Vector3[] Grid;
	public Color[] Colors;
	
	public List<Vector3> Outside;
	
	Vector3 Corner;
	
	public Transform PlaneOb;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		
		
		float Size=length*CubeSize;
		
		Vector3 dPos=transform.position+transform.right*Size/2;
		dPos=dPos-transform.forward*Size/2;
		
		Vector3 dPos2=transform.position-transform.right*Size/2;
		dPos2=dPos2-transform.forward*Size/2;
		
		Debug.DrawRay(dPos,transform.forward*Size);
		Debug.DrawRay(dPos2,transform.forward*Size);
		
		Debug.DrawRay(dPos,-transform.right*Size);
		dPos2+=transform.forward*Size;
		Debug.DrawRay(dPos2,transform.right*Size);
		
		if(PlaneOb!=null){
			Vector3 Ppos=transform.position;
			if(!ShowDebug){
				Ppos.y-=200;
			}
			PlaneOb.transform.position=Ppos;
			Vector3 rot=transform.eulerAngles;
			rot.x=90;
			
			rot.y+=180;
			rot.z=rot.z;
			
			PlaneOb.eulerAngles=rot;
			
			Vector3 scale=new Vector3(length*CubeSize,length*CubeSize,length*CubeSize);
			PlaneOb.localScale=scale;
		}
		
		// Corner is half of length back along forward and half of Width along right. The walk in
		// CreateGride starts from this same point and steps left across each row.
		Corner=transform.position;
		Corner+=-transform.forward*CubeSize*length/2;
		Corner+=transform.right*CubeSize*Width/2;
		
		Debug.DrawLine(transform.position,Corner);
		
		if(GenerateMap){
			CreateGride();
			GenerateMap=false;
		}
	}
	
	void CreateGride(){
		Grid=new Vector3[length*Width];
		Colors=new Color[length*Width];
		
		Outside=new List<Vector3>();
		
		Vector3 NewCube=Corner;
		NewCube=transform.position;
		NewCube+=-transform.forward*CubeSize*length/2;
		NewCube+=transform.right*CubeSize*Width/2;
		int lcounter=0;
		for (int u = 0; u< Grid.Length; u++){
			Grid[u]=NewCube;
			
			// A cell is outside if it starts a row (lcounter 0), lies in the first row (u <
			// length) or lies in the last row.
			if(lcounter==0||u<length||u>=length*Width-length){
				Colors[u]=Color.white;
				
				Outside.Add(NewCube);
			}
			
			
			lcounter++;
			NewCube+=-transform.right*CubeSize;
			
			
			
			// At the end of a row the last cell is marked outside too, then the walk steps forward
			// one cell and returns the row's length to the right edge.
			if(lcounter>=length){
				Outside.Add(NewCube);
				
				Colors[u]=Color.white;
				NewCube+=transform.forward*CubeSize;
				NewCube+=transform.right*CubeSize*length;
				lcounter=0;
			}
		}
		
		
		Vector3 Light=new Vector3(1,1,1);
		
		for (int u = 0; u< Grid.Length; u++){
			Vector3 Occ=new Vector3(0,0,0);
			for(int v=0; v < Outside.Count; v++){
				
				// A pair counts only if neither linecast direction hits anything. Each such pair
				// adds LightAmount ÷ distance to r, g and b, so with LightAmount 0.2 a point 2
				// units away adds 0.1.
				if(Grid[u]!=Outside[v]){
					
					if(!Physics.Linecast(Grid[u],Outside[v])&&!Physics.Linecast(Outside[v],Grid[u])){
						Occ+=Light*(LightAmount/Vector3.Distance(Grid[u],Outside[v]));
					}
				}
			}
			
			// Only r, g and b are written, so alpha stays 1 for border cells and 0 for all others.
			Colors[u].r=Occ.x;
			Colors[u].g=Occ.y;
			Colors[u].b=Occ.z;
		}
		
		
		Map=new Texture2D(length,Width,TextureFormat.ARGB32,true);
		Color[] cs=new Color[length*Width];
		
		for(int i=0; i<Colors.Length; i++){
			cs[i]=Colors[i];
		}
		
		// Reversing the whole array rotates the image 180 degrees before SetPixels. The array size
		// matches the length×Width texture.
		System.Array.Reverse(cs);
		Map.SetPixels(cs);
		
		Map.Apply();
		
		if(PlaneOb!=null){
			PlaneOb.GetComponent<Renderer>().material.mainTexture=Map;
		}
	}
	
	void OnDrawGizmos(){
	}
}
