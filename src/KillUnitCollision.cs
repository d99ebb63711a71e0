/*
 * Marks UnitGrid cells near the object with DamageZone 1000 and clears them again. When the object
 * has moved more than UnitGrid.us, the previous cells are cleared and the cell under it plus up to
 * GridRange rings of connections are marked breadth-first. Only cells not already marked are
 * taken. Expired, called after ExpireTime or on destroy, clears the current cell and every entry
 * in MarkedCells, then disables the component.
 */
using UnityEngine;
using System.Collections.Generic;

public class KillUnitCollision : MonoBehaviour {

	public int Damage=1000;
	public float CollisionRangexz=4;
	public float CollisionRangey=4;
	public int GridRange=3;		// how many rings of neighbouring tiles are marked as damage zone

	public bool Dynamic;

	public float ExpireTime=10f; //disable after time
	public Rigidbody bod;
	private Vector3 lastpos;

	private List<int> Grids;
	private List<int> NextGrids;
	private List<int> NextGrids2;

	// Use this for initialization
	void Start () {
		Dynamic=true;
		Grids=new List<int>();
		NextGrids=new List<int>();
		NextGrids2=new List<int>();
		MarkedCells=new List<int>();
	}

	private float etimer;
	// Update is called once per frame
	void Update () {

		// lastpos starts at zero, so the first marking happens once the object is more than
		// UnitGrid.us from the world origin.
		if(Vector3.Distance(transform.position,lastpos)>UnitGrid.us)
		{
			Dynamic=false;
			lastpos=transform.position;


			NextGrids.Clear();

			for(int i=0;i<Grids.Count;i++)
			{
				// The old cells are cleared first, so they can be marked again by the check below.
				UnitGrid.TheGrid[Grids[i]].DamageZone=0;
			}

			Grids.Clear();

			int grid=UnitGrid.GetGridPosition(transform.position);


			// If another source has already marked this cell, nothing is marked for this move and
			// Grids stays empty.
			if(UnitGrid.TheGrid[grid].DamageZone<=0)
			{
				UnitGrid.TheGrid[grid].DamageZone=1000;
				MarkedCells.Add (grid);
				
				Grids.Add(grid);
				NextGrids.Add(grid);
				
				// With GridRange 3, the centre cell plus up to three rings of neighbours are
				// marked.
				for(int j=0;j<GridRange;j++)
				{
					NextGrids2.Clear();	
					
					for(int k=0;k<NextGrids.Count;k++)
					{
						NextGrids2.Add(NextGrids[k]);
					}
					
					NextGrids.Clear();
					
					for(int k=0;k<NextGrids2.Count;k++)
					{
						for(int i=0;i<UnitGrid.TheGrid[NextGrids2[k]].Connections.Length;i++)
						{
							times++;
                            if (UnitGrid.TheGrid[UnitGrid.TheGrid[NextGrids2[k]].Connections[i]].DamageZone <= 0)
                            {	
								UnitGrid.TheGrid[UnitGrid.TheGrid[NextGrids2[k]].Connections[i]].DamageZone=1000;
								
								// MarkedCells collects every cell ever marked and is never trimmed, so
								// Expired can clear the full trail.
								MarkedCells.Add (UnitGrid.TheGrid[NextGrids2[k]].Connections[i]);
								
								NextGrids.Add(UnitGrid.TheGrid[NextGrids2[k]].Connections[i]);
								Grids.Add (UnitGrid.TheGrid[NextGrids2[k]].Connections[i]);
							}
						}
					}
				}
				
			}
		}



		etimer=etimer+Time.deltaTime;
		if(etimer>ExpireTime)
		{
			// Expired disables the component, so Update stops and the cleared cells stay cleared.
			Expired();
		}
	}

	void OnDestroy(){
		Expired();
	}

	private int times;

	private List<int> MarkedCells;

	private void Expired(){

		int grid=UnitGrid.GetGridPosition(transform.position);

		if(UnitGrid.TheGrid[grid]!=null)
		{
			UnitGrid.TheGrid[grid].DamageZone=0;
			
			for(int i=0;i<MarkedCells.Count;i++)
			{
				UnitGrid.TheGrid[MarkedCells[i]].DamageZone=0;
			}
		}

		enabled=false;
	}
}
