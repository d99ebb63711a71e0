using UnityEngine;
using System;
using System.Collections.Generic;
using static CharacterRenderer;

/// <summary>
/// Sends units that come within four grid spacings of this portal to the grid cell of
/// ConnectingPortal.
/// </summary>
public class Portal : MonoBehaviour {

	public Portal ConnectingPortal;
	public int GridPoint;
	public List<SpriteManager.Soldier> UnitsTransported;
	bool getgrid;
	public int checkcounter;
	void Start(){
		getgrid = true;
		UnitsTransported = new List<SpriteManager.Soldier>();
	}
	void Update () {
		if (UnitGrid.TheGrid!=null){
			// Looks up the cell once after the grid exists and registers itself there; a portal
			// that moves later is not updated.
			if (getgrid){
				GridPoint = UnitGrid.GetGridPosition(transform.position);
				getgrid = false;
				UnitGrid.TheGrid[GridPoint].port = (Portal)GetComponent("Portal");
			}//end if
			//clear units from list if they have been transported and the portal is no longer near them
			if (UnitsTransported.Count > 0){
				// Removing at i then stepping i back stops the next entry from being skipped.
				for (int i = 0; i < UnitsTransported.Count; i+=1){
					// A unit leaves the list only once it is out of this cell and more than four
					// spacings away, so it cannot bounce straight back.
					if (UnitsTransported[i].Trans.GridPoint != GridPoint &&
						Vector3.Distance(transform.position,UnitsTransported[i].Trans.Position) > UnitGrid.us*4){
						UnitsTransported.Remove(UnitsTransported[i]);
						i -= 1;
					}//end if
				}//end for
			} // end if
			if (UnitGrid.TheGrid[GridPoint].AllUnits != null){
				for (int j = 0; j < UnitGrid.TheGrid[GridPoint].AllUnits.Count; j+=1){
					// Units that arrived from either portal are skipped, so a unit that just came
					// through is not sent back.
					if (!UnitsTransported.Contains(UnitGrid.TheGrid[GridPoint].AllUnits[j].Sold) && 
						!ConnectingPortal.UnitsTransported.Contains(UnitGrid.TheGrid[GridPoint].AllUnits[j].Sold) &&
						Vector3.Distance(transform.position,UnitGrid.TheGrid[GridPoint].AllUnits[j].Position) < UnitGrid.us*4 ){
						// The grid cell keeps its plane position in x and y; y becomes world z,
						// and height comes from GroundHeight.
						UnitGrid.TheGrid[GridPoint].AllUnits[j].Position = new Vector3(UnitGrid.TheGrid[ConnectingPortal.GridPoint].Position.x,
						                                                               UnitGrid.TheGrid[ConnectingPortal.GridPoint].GroundHeight,
						                                                               UnitGrid.TheGrid[ConnectingPortal.GridPoint].Position.y); //new position
						ConnectingPortal.UnitsTransported.Add(UnitGrid.TheGrid[GridPoint].AllUnits[j].Sold);
					}//end if
				}//end for
			}//end if
		}//end if
	}//end fnc Update
	public class Dude{ 
		public SpriteManager.Soldier Unit;
		public bool Present;
	}//end class
}//end class
