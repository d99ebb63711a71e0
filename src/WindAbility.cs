/*
 * While the god power key is held with power 1 selected, and neither battle-over nor FPS mode is
 * active, this grows a wind reach and raises particles and sound. Every 0.05 s it casts 40 rays
 * forward from random points in a Width-square box and pushes soldiers near each end point.
 * Releasing fades the effect and shrinks the reach.
 */
using System.Collections.Generic;
using static SpriteManager;
using UnityEngine;

public class WindAbility : MonoBehaviour {

	public ParticleSystem WindPart;
	public float Width = 10f;
	public float MaxDistance = 40f;
	public int RaysPerFrame = 6;
	public float MaxForce = 50f;
	AudioSource source;
	float Current;
	public LayerMask Ground;
	float timer;
	public List<Soldier> Solds;
	public int InventoryId;
	void Start () {
		Solds = new List<Soldier>();
		if(WindPart){
			WindPart.emissionRate = 0f;
			source = WindPart.GetComponent<AudioSource>(); 
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKey(CustomControl.GodP) && GodPowers.SelectedGodPower == 1 && !CompanyAI.BattleOver && !FPSActivation.FpsModeActive){
			if(WindPart){
				source.volume += Time.deltaTime;
			}
			if(WindPart){
				// Emission follows the reach, capped at 13: Current 2 gives 6, and Current 5 or
				// more gives 13.
				WindPart.emissionRate = Current * 3f;
				WindPart.emissionRate = Mathf.Min(13f,WindPart.emissionRate);
			}
			// Current grows 4 units per second and can exceed MaxDistance by at most one frame's
			// step.
			if(Current < MaxDistance){
				Current += Time.deltaTime * 4f;
			}
			timer -= Time.deltaTime;
			if(timer <= 0f){
				timer = 0.05f;
				Vector3 Start = transform.position;
				Vector3 rayStart = Start;
				Vector3 Up = transform.up;
				Vector3 Right = transform.right;
				Vector3 Forward = transform.forward;
				Vector3 Upper = Forward;
				// Upper is the push direction, forward tilted up by 0.5, with its vertical part
				// kept at zero or above.
				Upper.y += 0.5f; 
				Upper.y = Mathf.Max(0f,Upper.y); 
				// Solds is cleared each pulse so that a soldier is pushed at most once per pulse,
				// even if several samples land in its cell.
				Solds.Clear();
				for(int i = 0; i < 40; i++){
					rayStart = Start;
					rayStart -= Right * (Width/2f);
					rayStart -= Up * (Width/2f); //Places it to the norm
					rayStart += Right * (Width * Random.value);
					rayStart += Up * (Width * Random.value);
					RaycastHit Hit = new RaycastHit();
					Physics.Raycast(rayStart,Forward,out Hit,Current,Ground);
					// A ray that misses picks a random point along the reach, and a ground hit
					// uses the hit point instead.
					Vector3 FinalPos = rayStart + (Forward * (Current * Random.value));
					if(Hit.transform){
						FinalPos = Hit.point;
					}
					int grid = UnitGrid.GetGridPosition(FinalPos);
					if(UnitGrid.TheGrid[grid].AllUnits.Count > 0){
						for(int j = 0; j < UnitGrid.TheGrid[grid].AllUnits.Count; j++){
							if(!UnitGrid.TheGrid[grid].AllUnits[j].Sold.MyMaster.NoCombat && UnitGrid.TheGrid[grid].AllUnits[j].Sold.MoveDirection.magnitude < 30f && !Solds.Contains(UnitGrid.TheGrid[grid].AllUnits[j].Sold)){
								UnitGrid.TheGrid[grid].AllUnits[j].Sold.MyMaster.ApplyFlyForce(UnitGrid.TheGrid[grid].AllUnits[j].Sold,Upper,200f);
								Solds.Add(UnitGrid.TheGrid[grid].AllUnits[j].Sold);
							}
						}
					}
				}
			}
		}else{
			if(WindPart){
				WindPart.emissionRate = 0f;
				source.volume -= Time.deltaTime;
			}
			if(Current > 0f){
				Current -= Time.deltaTime * 10f; 
			}
		}
	}
}
