/*
 * Simulates weather particles on the CPU and draws each one with Graphics.DrawMesh every frame.
 * Update first rebuilds the drawn mesh from the GenerateMesh renderers when any are set. It then
 * captures the rotation, position and frame time shared by the spawn and physics steps, tops the
 * list up toward Amount, and moves, expires and draws each particle. Particles drift along Force
 * and keep the rotation they were spawned with, which is yaw only when LockVert is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class BGWeatherParticles : MonoBehaviour {
	public int Amount;
	public float Life=10;
	public float SpawnRate=0.5f;
	public Vector3 Force=Vector3.down;
	public float ForceMult=1;
	public Mesh Mesh;
	public Renderer[] GenerateMesh;
	public Material Mat;
	public Vector3 SpawnRadius;
	public Vector3 SpawnOffset;
	public bool LockVert;
	public bool SpriteFace;
	public int CurrentAmount;
	
	public class WeatherPart{
		public Vector3 Position;
		public Quaternion Rotation;
		public float timealive;
	}
	
	List<WeatherPart> Parts;
	
	public Vector3 mypos;
	public Quaternion camrot;
	float delt;
	float sptimer;
	
	// Use this for initialization
	void Start () {
		Parts=new List<WeatherPart>();
	}
	
	// Update is called once per frame
	void Update () {
		
		CurrentAmount=Parts.Count;
		
		
		GenerateParticleMesh();
		
		
		camrot=transform.rotation;
		if (LockVert){
			var rot=transform.forward;
			rot.y=0;
			rot=rot.normalized;
			camrot=Quaternion.LookRotation(rot);
		}
		
		mypos=transform.position;
		delt=Time.deltaTime;

		var amount=Amount-Parts.Count;
		CheckList(amount);
		if (Parts.Count>0){
			for (int i=0;i<Parts.Count;i++){
			    ApplyPhysics(i);
			    // ApplyPhysics may remove slot i and shift the next particle into it; this check
			    // avoids reading past the end, and the shifted particle is drawn but not moved
			    // this frame.
			    if (i<Parts.Count)
			        Render(i);
			}
		}
	}
	
	void Render(int id){
	    Graphics.DrawMesh(Mesh,Parts[id].Position,Parts[id].Rotation,Mat,0,null,0,null,false,false);
	}
	
	void ApplyPhysics(int id){
	    Parts[id].Position+=Force*ForceMult*delt;
	    Parts[id].timealive+=delt;
	    if (Parts[id].timealive>Life){
	        Parts.RemoveAt(id);
	    }
	}
	
	void CheckList(int ExpectedAmount){
	    sptimer+=delt;
	    if (ExpectedAmount>0){
	    if (sptimer>SpawnRate){
	    sptimer=0;
	    
	    var count=1;
	    if (SpawnRate==0){
	        count=ExpectedAmount;
	    }
	    else{
	    // Extra spawns cover frames longer than SpawnRate: a rate of 0.01 with a 0.033 s frame
	    // gives 1+3=4, capped at the missing count.
	    count+=(int)(delt/SpawnRate);
	    }
	   
	   
	   count=Mathf.Min(count,ExpectedAmount);
	        for (int i=0;i<count;i++){
				var part=new WeatherPart();
				part.Position=mypos;
				part.Position.x+=SpawnOffset.x;
				part.Position.y+=SpawnOffset.y;
				part.Position.z+=SpawnOffset.z;
				// Each axis spreads evenly over SpawnRadius centred on the offset; a radius of 10
				// gives -5 to 5.
				part.Position.x+=(SpawnRadius.x*Random.value-SpawnRadius.x*0.5f);
				part.Position.y+=(SpawnRadius.y*Random.value-SpawnRadius.y*0.5f);
				part.Position.z+=(SpawnRadius.z*Random.value-SpawnRadius.z*0.5f);
				part.Rotation=camrot;
				Parts.Add(part);
			}
		}
		}
	}
	
	int actualamount;
	Mesh combinedMesh;
	
	void GenerateParticleMesh(){
		if (GenerateMesh.Length>0){
			var combine=new List<CombineInstance>();
			for (int i=0;i<GenerateMesh.Length;i++){
				CombineInstance combine1 = new CombineInstance();
				combine1.mesh=GenerateMesh[i].GetComponent<MeshFilter>().mesh;
				var parent = GenerateMesh[i].transform.parent;
				// The renderer is moved up to its grandparent for a moment so its local position
				// and rotation are read relative to that, then it is put back.
				GenerateMesh[i].transform.parent = GenerateMesh[i].transform.parent.parent;
				Vector3 pos=GenerateMesh[i].transform.localPosition;
				var scl=GenerateMesh[i].transform.lossyScale;
				Quaternion rot=GenerateMesh[i].transform.localRotation;
				pos.x*=transform.lossyScale.x;
				pos.y*=transform.lossyScale.y;
				pos.z*=transform.lossyScale.z;
				combine1.transform=Matrix4x4.TRS(pos,rot,scl);
				combine.Add(combine1);
				GenerateMesh[i].transform.parent = parent;
			}
			var combined=combine.ToArray();
			// The mesh combined last frame is destroyed once it is replaced.
			if (combinedMesh) Destroy(combinedMesh);
			Mesh=combinedMesh=new Mesh();
			Mesh.CombineMeshes(combined,true);
		}
	}
}
