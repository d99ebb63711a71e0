using UnityEngine;
using System.Collections.Generic;

public class BoxObstacle : MonoBehaviour {
	public int GridRange=10;
	public bool Fill;
	private List<UnitGrid.GridPoint> FilledGrids;
	private List<UnitGrid.GridPoint> AllGrids;

	public bool Kill;
	public float killForce=4;
	private Vector3 mypos;
	public Rigidbody rig;
	public float DestroyAtLowForce;
	private float mintime;
	private float mtime2;

	private float frc;
	private static int ctester=0;
	void Start(){
		AllGrids=new List<UnitGrid.GridPoint>();
		FilledGrids=new List<UnitGrid.GridPoint>();
	}
	void Update(){
		mypos=transform.position;
		if (rig) {
			frc=rig.velocity.magnitude;
		}
		else {
			// With no Rigidbody the force reads as always above killForce, so the box is never
			// destroyed for being at rest.
			frc=killForce+100;
		}
		if (Fill) {
			FillGrid();
		}
		if (Kill) {
			mintime+=Time.deltaTime;
			// After 5 seconds alive, the box is destroyed once it has stayed below killForce for
			// over a second in a row.
			if (mintime>5) {
				if (frc<killForce) {
					mtime2+=Time.deltaTime;
					if(mtime2>1){
						Destroy(gameObject);
					}
				}
				else {
					mtime2=0;
				}
			}
		}
	}
	void FillGrid(){
		// A new ctester value, shared by all boxes, marks cells visited in this pass, so there is
		// no need to clear SearchCounter on every cell.
		ctester++;
		AllGrids.Clear();
		mypos=transform.position;
		if (FilledGrids.Count>0) {
			FilledGrids.Clear ();
		}



		List<UnitGrid.GridPoint> cgrid = new List<UnitGrid.GridPoint>();
		for (int i = 0; i < GridRange; i++) {
			List<UnitGrid.GridPoint> next=new List<UnitGrid.GridPoint>();
			if (i==0) {
				int GridPos = UnitGrid.GetGridPosition (mypos);
				cgrid.Add (UnitGrid.TheGrid [GridPos]);
				FilledGrids.Add(UnitGrid.TheGrid [GridPos]);
				AllGrids.Add(UnitGrid.TheGrid [GridPos]);
			}
			for (int g = 0; g < cgrid.Count; g++) {
					for (int p = 0; p < cgrid [g].Connections.Length; p++) {
						if (UnitGrid.TheGrid [cgrid [g].Connections [p]].SearchCounter!=ctester) {
							float dist=Mathf.Abs(mypos.y-(UnitGrid.TheGrid[cgrid[g].Connections[p]].GroundHeight+UnitGrid.TheGrid[cgrid[g].Connections[p]].GroundBoost));
							UnitGrid.TheGrid[cgrid[g].Connections[p]].SearchCounter=ctester;
							// Only cells whose ground is within 1.5×GridRange of the box height are
							// counted as crushed, and the search spreads on from them.
							if (dist<GridRange*1.5f) {
								next.Add(UnitGrid.TheGrid[cgrid[g].Connections[p]]);
								if(Kill){
									if(UnitGrid.TheGrid[cgrid[g].Connections[p]].AllUnits.Count>0){
										for(int t=0;t<UnitGrid.TheGrid[cgrid[g].Connections[p]].AllUnits.Count;t++){
											if(UnitGrid.TheGrid[cgrid[g].Connections[p]].AllUnits[t].Sold.HP>0){
												UnitGrid.TheGrid[cgrid[g].Connections[p]].AllUnits[t].Sold.HP-=5000;
												UnitGrid.TheGrid[cgrid[g].Connections[p]].AllUnits[t].Sold.BleedNow=true;
											}
										}
									}
								}
							}
						}
					}
			}
			// The cells reached in this ring are searched from in the next, so GridRange rings
			// around the box cell are checked.
			cgrid=next;
		}
	}
	void OnDestroy(){
	}
}
