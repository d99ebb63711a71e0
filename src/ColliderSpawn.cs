/*
 * Keeps a pool of UnitIndividual collider objects in line with the units in the grid cell under
 * this object. Each LateUpdate it grows the pool to the cell's unit count and places colliders on
 * units. Spare colliders are parked far below the scene, and the pool never shrinks.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColliderSpawn : MonoBehaviour {
	public GameObject ColSpawn;
	public List<UnitIndividual> Colliders;
	public List<CharacterRenderer.CharacterTransform> UnitCue;
	public int Gridspot;
	void Start(){
	}
	void LateUpdate(){
		Vector3 pos=transform.position;
		Gridspot = UnitGrid.GetGridPosition (pos);
		UnitCue = UnitGrid.TheGrid [Gridspot].AllUnits;
		Quaternion rot=transform.rotation;
		if (Colliders.Count < UnitCue.Count) {
			int diff=UnitCue.Count-Colliders.Count;
			for(int i=0;i<diff;i++){
				GameObject obj=Instantiate(ColSpawn,pos,rot);
				UnitIndividual ind=(UnitIndividual)obj.GetComponent("UnitIndividual");
				Colliders.Add (ind);
			}
		}

		for(int i=0;i<Colliders.Count;i++){
			if (i < UnitCue.Count) {
				Colliders[i].Trans=UnitCue[i];
				Colliders[i].transform.position=Colliders[i].Trans.Position;
				Colliders[i].transform.rotation=Colliders[i].Trans.Rotation;
			}
			else {
				// Only colliders that just lost a unit are moved away, so idle ones aren't
				// repositioned every frame.
				if(Colliders[i].Trans!=null){
					Colliders[i].transform.position=new Vector3(0,-99999,0);
				}
				Colliders[i].Trans=null;
			}
		}
	}
	void OnDestroy(){
		for (int i = 0; i < Colliders.Count; i++) {
			if (Colliders [i].gameObject) {
				Destroy (Colliders [i].gameObject);
			}
		}
	}
}
