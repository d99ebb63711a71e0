/*
 * Draws green debug rays, in edit mode as well as play mode, outlining a CompanyAI formation's
 * footprint and a UnitGrid's full area plus its first cell. When MaintainFormation is set, the
 * front row is sized from the unit count before the outline is drawn. The formation outline
 * follows the battalion's rotation, while the grid outline uses world axes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BattalionDebug : MonoBehaviour {

	public CompanyAI Battalion;
	public UnitGrid Grid;
	public bool MaintainFormation = true;
	
	public float LengthRatio = 1.5f;
	
	void Awake ()
	{
		// Awake and Update both size the front row as sqrt(Amount) times LengthRatio, e.g. 100
		// units and 1.5 give 15.
		if(MaintainFormation && Battalion !=null)
			Battalion.FrontRow = (int)(Mathf.Sqrt(Battalion.Amount)*LengthRatio);
	}
	
	void Update () {
		if(Battalion !=null){
			
			if(MaintainFormation)
				Battalion.FrontRow = (int)(Mathf.Sqrt(Battalion.Amount)*LengthRatio);
			
		Vector3 pos = Battalion.transform.position;

		// Float division, so 10 units in a front row of 3 give 3.33 ranks; a FrontRow of 0 gives
		// no finite depth rather than a throw.
		float BattalionSideFrontCounter = (float)Battalion.Amount/Battalion.FrontRow;

		// This corner sits half a front row back along forward, so the front row is drawn along
		// transform.forward, centred on the battalion, and the depth runs toward -right.
		pos-=Battalion.transform.forward*Battalion.FrontRow*Battalion.Spacing*0.5f;
			
			
			
		Debug.DrawRay(pos,Battalion.transform.forward*Battalion.Spacing*Battalion.FrontRow,Color.green);
			
		Debug.DrawRay(pos,-Battalion.transform.right*Battalion.Spacing*BattalionSideFrontCounter,Color.green);
			
		pos = Battalion.transform.position +Battalion.transform.forward*Battalion.FrontRow*Battalion.Spacing*0.5f;
			
		Debug.DrawRay(pos,-Battalion.transform.right*Battalion.Spacing*BattalionSideFrontCounter,Color.green);
			
		// Far corner: the depth offset toward -right plus the same half-row offset back, from
		// which the fourth side is drawn.
		pos = Battalion.transform.position -Battalion.transform.right*BattalionSideFrontCounter*Battalion.Spacing
				-Battalion.transform.forward*Battalion.FrontRow*Battalion.Spacing*0.5f;
			
		Debug.DrawRay(pos,Battalion.transform.forward*Battalion.Spacing*Battalion.FrontRow,Color.green);
			
		}
		
		if(Grid!=null){
			
			// Outlines a square of GridSize cells of UnitSize per side on the world x and z axes,
			// starting at the grid's position and ignoring its rotation.
			Vector3 pos = Grid.transform.position;
			
			float mysize = Grid.GridSize;
			
			Debug.DrawRay(pos,Vector3.forward*Grid.UnitSize*Grid.GridSize,Color.green);
			Debug.DrawRay(pos,Vector3.right*Grid.UnitSize*Grid.GridSize,Color.green);
	
			pos +=Vector3.right*Grid.UnitSize*Grid.GridSize;
			
			Debug.DrawRay(pos,Vector3.forward*Grid.UnitSize*Grid.GridSize,Color.green);
			
			pos +=Vector3.forward*Grid.UnitSize*Grid.GridSize;
			
			Debug.DrawRay(pos,-Vector3.right*Grid.UnitSize*Grid.GridSize,Color.green);
			
			// Then outlines the first cell at the origin corner, though its right-hand ray reuses
			// the full grid width.
			pos = Grid.transform.position;
			
			Debug.DrawRay(pos,Vector3.forward*Grid.UnitSize,Color.green);
			Debug.DrawRay(pos,Vector3.right*Grid.UnitSize*Grid.GridSize,Color.green);
	
			pos +=Vector3.right*Grid.UnitSize;
			
			Debug.DrawRay(pos,Vector3.forward*Grid.UnitSize,Color.green);
			
			pos +=Vector3.forward*Grid.UnitSize;
			
			Debug.DrawRay(pos,-Vector3.right*Grid.UnitSize,Color.green);
			
		}
	}
}
