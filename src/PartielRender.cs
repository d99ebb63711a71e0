/*
 * Bakes a particle burst into a flipbook of combined meshes and replays it as decals. While
 * BakeParticles is set, Update steps each particle, which is a Particle prefab copy or, in
 * MeshPhysics mode, a PhysicsMeshes transform, and appends one combined mesh to MeshAnimations,
 * growing AnimFrames and AnimTime. SpawnParticle queues ParticleTrans decals capped at MaxDecals,
 * which Update draws frame by frame. Start must run first to build the lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartielRender : MonoBehaviour {
	public float StartingForce=10;
	public float StartingRotationForce=10;
	public GameObject Particle;
	public bool SnapToGround;
	public float GroundHeight=0.5f;
	public int Amount=0;
	public bool LockZ;
	public bool NoGround;
	public float StartingScaleForce;
	public float AirResistance=0.5f;
	public float MaxFall=20;
	public Vector3 DirectionForce;
	private List<MYParticle> AllParticles;
	public Transform Cam;
	public bool BakeParticles;
	private float delt;
	private Vector3 cpos;
	public float RenderIdleDistance=30;
	public bool MeshPhysics;
	public List<Transform> PhysicsMeshes; 
	private float ftimer;
	public float ctimer;

	public List<Mesh> MeshAnimations;
	public float AnimTime;
	public int AnimFrames;
	public bool SpawnTest;
	private List<ParticleTrans> ParticleTransforms;
	public int MaxDecals=200;
	public int FPS=30;
	public float CaptureTime=2;
	public float FrameTime=0.1f;
	private float tdelt;
	public Material mat;
	public int TotalDecals;
	// Use this for initialization
	void Start () {
		// The bake happens at y = -400, but captured offsets of spawned children are relative to
		// this transform.
		Vector3 ppo=transform.position;
		ppo.y=-400;
		transform.position=ppo;
		Cam=Camera.main.transform;
		FrameTime=1.0f/FPS;
		if (!MeshPhysics) {
			mat=Particle.GetComponent<Renderer>().sharedMaterial;
		}

		// Simulation uses this fixed step, not real frame time, so baked motion matches playback
		// at FPS; for example, FPS 30 gives 1/30 s per step.
		delt=1f/FPS;

		ParticleTransforms=new List<ParticleTrans>();
		AllParticles=new List<MYParticle>();
		MeshAnimations=new List<Mesh>();
		Vector3 pos=transform.position;
		pos.y+=GroundHeight;
		Quaternion rot=transform.rotation;
		Vector3 forw=transform.forward;
		Vector3 rig=transform.right;
		Vector3 up=transform.up;


		if (!MeshPhysics) {

			for (int i=0;i<Amount;i++) {
				AllParticles.Add(new MYParticle());
				GameObject particleObject = Instantiate(Particle, pos,rot);
				particleObject.transform.parent=transform;
				AllParticles[i].ParticleTransform=particleObject.transform;
				Vector3 ran;
				// Direction is a random cube point, normalized, plus DirectionForce, and is left
				// unnormalized: (1,0,0) with DirectionForce (0,1,0) gives (1,1,0), length 1.41,
				// which also scales speed and spin.
				Vector3 dir=new Vector3(-1+Random.value*2,-1+Random.value*2,-1+Random.value*2);
				ran=dir.normalized+DirectionForce;
				Vector3 facing=ran;
				if (LockZ) {facing.y=0;}
				AllParticles[i].myspeed=StartingForce*(1+Random.value);
				particleObject.transform.rotation=Quaternion.LookRotation(facing);
				AllParticles[i].Direction=ran;
			}
		} else {
			for (int i=0;i<PhysicsMeshes.Count;i++) {
				AllParticles.Add(new MYParticle());
				AllParticles[i].ParticleTransform=PhysicsMeshes[i];
			}
		}
	
	}
	
	// Update is called once per frame
	void Update () {
		cpos=Cam.position;
		tdelt=Time.deltaTime;
		if (SpawnTest) {
			Vector3 spawnPos=transform.position;
			spawnPos.z+=(-1+Random.value*2);
			spawnPos.x+=(-1+Random.value*2);
			SpawnParticle(spawnPos,false,0,new Vector3(0,0,0),transform.rotation);
			SpawnTest=false;
		}
		if (ParticleTransforms.Count>0) {
			for (int i=0;i<ParticleTransforms.Count;i++) {
				bool exist=false;
				// The frame index is PlayTime/AnimTime*AnimFrames, clamped to the last frame:
				// AnimFrames 10, AnimTime 1 and PlayTime 0.35 give frame 3. After AnimTime it
				// keeps its last value.
				if (ParticleTransforms[i].PlayTime<AnimTime) {
					ParticleTransforms[i].CurrentFrame=(int)Mathf.Min((ParticleTransforms[i].PlayTime/AnimTime)*AnimFrames,AnimFrames-1);
				} 
				ParticleTransforms[i].PlayTime+=tdelt;

				if (!exist) {
					// DrawMesh renders for one frame only, to every camera on layer 0 without
					// shadows, so each decal is redrawn on every Update.
					Graphics.DrawMesh(MeshAnimations[ParticleTransforms[i].CurrentFrame], ParticleTransforms[i].Position, ParticleTransforms[i].Rotation, mat, 0, null, 0, null, false, false);

				}
				// Once finished, a decal snaps to the grid ground with SnapToGround. It is removed
				// if its normal has x or z above 0.5 in size, as with (0.6,0.8,0). Otherwise it is
				// kept only if Stay is set.
				if (ParticleTransforms[i].PlayTime>=AnimTime) {
					if (!ParticleTransforms[i].IsGrounded && SnapToGround) {
						ParticleTransforms[i].IsGrounded=true;
						int Gr=UnitGrid.GetGridPosition(ParticleTransforms[i].Position);
						ParticleTransforms[i].Position.y=UnitGrid.TheGrid[Gr].GroundHeight+UnitGrid.TheGrid[Gr].GroundBoost*0.25f;
					}
					if (Mathf.Abs(ParticleTransforms[i].Norm.x)>0.5f || Mathf.Abs(ParticleTransforms[i].Norm.z)>0.5f) {
							// The next decal shifts into index i, so the loop visits it next.
							ParticleTransforms.RemoveAt(i--);
							continue;
					}
					if (i<ParticleTransforms.Count) {
						if (!ParticleTransforms[i].Stay) {
							ParticleTransforms.RemoveAt(i--);
						}
					}
				}
			}
		}

		if (BakeParticles) {
			bool everyGrounded=true;
			List<CombineInstance> combi=new List<CombineInstance>();
			for (int i=0;i<AllParticles.Count;i++) {
				if (!MeshPhysics) {
					if (!AllParticles[i].Grounded || NoGround) {
						if (!AllParticles[i].Grounded) {everyGrounded=false;}
						Vector3 Pos=AllParticles[i].ParticleTransform.position;
						Vector3 Rot=AllParticles[i].ParticleTransform.eulerAngles;
						Rot+=AllParticles[i].Direction*StartingRotationForce*delt;
						Pos+=AllParticles[i].Direction*AllParticles[i].myspeed*delt;
						// Falling speed grows by 9 per step up to MaxFall; at FPS 30 that is 0.3 a
						// step, so MaxFall 20 is reached after about 67 steps.
						AllParticles[i].MyGrav+=9*delt;
						AllParticles[i].MyGrav=Mathf.Min(MaxFall,AllParticles[i].MyGrav);
						Pos.y-=AllParticles[i].MyGrav*delt;
						Vector3 scl=AllParticles[i].ParticleTransform.localScale;
						scl.x+=StartingScaleForce*delt;
						scl.y+=StartingScaleForce*delt;
						scl.z+=StartingScaleForce*delt;
						AllParticles[i].ParticleTransform.localScale=scl;
						// A particle lands at 0.05 above the emitter; unless NoGround is set, it
						// lies flat (x 90) with a random yaw from 0 to 200 degrees.
						if (Pos.y<transform.position.y+0.05f) {
							AllParticles[i].Grounded=true;
							if (!NoGround) {
								Vector3 gro=transform.position;
								Pos.y=gro.y+0.05f; 
								Rot.z=0;
								Rot.y=Random.value*200;
								Rot.x=90;
							}

						}
						AllParticles[i].myspeed-=AirResistance*delt;
						AllParticles[i].myspeed=Mathf.Max(0,AllParticles[i].myspeed);

						AllParticles[i].ParticleTransform.position=Pos;
						AllParticles[i].ParticleTransform.eulerAngles=Rot;
					}
				}
				// ftimer changes only in MeshPhysics mode, so otherwise a frame is captured on
				// every baking Update.
				if (ftimer==0) {
					CombineInstance com=new CombineInstance();
					Mesh particleMesh=new Mesh();
					particleMesh=AllParticles[i].ParticleTransform.GetComponent<MeshFilter>().mesh;
					com.mesh=particleMesh;
					
					
					
					// The offset is the local position scaled by this object's scale, while
					// rotation and scale are world values, so the emitter's rotation is not
					// applied to the offset.
					Vector3 posCh=AllParticles[i].ParticleTransform.localPosition;
					Vector3 scale=AllParticles[i].ParticleTransform.lossyScale;
					
					posCh.x*=transform.lossyScale.x;
					posCh.y*=transform.lossyScale.y;
					posCh.z*=transform.lossyScale.z;
					
					Matrix4x4 mats=Matrix4x4.TRS(posCh, AllParticles[i].ParticleTransform.rotation, scale);
					
					com.transform=mats;
					combi.Add(com);
				}

			}

			// In MeshPhysics mode ctimer counts real time and everyGrounded is forced false, so
			// only CaptureTime ends the bake.
			if (MeshPhysics) {
				ctimer+=Time.deltaTime;
				everyGrounded=false;
			}
			if (everyGrounded || ctimer>CaptureTime) {
				BakeParticles=false;
			}

			if (ftimer==0) {
				CombineInstance[] comb=combi.ToArray();
				Mesh comMesh=new Mesh();
				comMesh.CombineMeshes(comb);
				
				
				MeshAnimations.Add(comMesh);
				AnimFrames++;
				AnimTime=AnimFrames*(1.0f/FPS);
			}

			if (MeshPhysics) {
				ftimer+=Time.deltaTime;
				// ftimer resets after passing FrameTime, so the next Update captures; captures are
				// spaced by real time, while AnimTime still assumes 1/FPS per frame.
				if (ftimer>FrameTime) {
					ftimer=0;
				}
			}

		}

	}

	[System.Serializable]
	public class MYParticle {
		public Transform ParticleTransform;
		public bool Grounded;
		public float MyGrav;
		public float myspeed;
		public Vector3 Direction;
		
	}

	[System.Serializable]
	public class ParticleTrans {
		public Vector3 Position;
		public Quaternion Rotation;
		public Vector3 Norm;
		public float PlayTime;
		public int CurrentFrame;
		public bool Stay;
		public float CamDist;
		public bool IsGrounded;
	}

	/// <summary>
	/// Spawns only when CamDst is below RenderIdleDistance, and the caller supplies the distance.
	/// Without MeshPhysics, the decal's up axis is turned to GroundNorm.
	/// </summary>
	public void SpawnParticle(Vector3 Position, bool Stay, float CamDst, Vector3 GroundNorm, Quaternion Rotation) {

		if (CamDst<RenderIdleDistance) {
			ParticleTrans nparticle=new ParticleTrans();
			nparticle.Stay=Stay;
			nparticle.Norm=GroundNorm;
			nparticle.Position=Position;
			if (MeshPhysics) {
				nparticle.Rotation=Rotation;
			} else {
				nparticle.Rotation=Quaternion.FromToRotation(Vector3.up,GroundNorm);
			}
			ParticleTransforms.Add(nparticle);
			// The oldest decals drop from the front, at most five per call; one add past the cap
			// needs only a single removal.
			if (ParticleTransforms.Count>MaxDecals) {
			
				ParticleTransforms.RemoveAt(0);
				if (ParticleTransforms.Count>MaxDecals) {
					ParticleTransforms.RemoveAt(0);
					if (ParticleTransforms.Count>MaxDecals) {
						ParticleTransforms.RemoveAt(0);
						if (ParticleTransforms.Count>MaxDecals) {
							ParticleTransforms.RemoveAt(0);
							if (ParticleTransforms.Count>MaxDecals) {
								ParticleTransforms.RemoveAt(0);
							}
						}
					}
				}
			}
			TotalDecals=ParticleTransforms.Count;
		}
	}
}
