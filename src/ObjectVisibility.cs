/*
 * Estimates how lit the object is. Each frame it sums the contributions of the lights tagged
 * "light", adds DefaultAmbient, scales by MoveMult and clamps to 1. It then tints BrightIndicate
 * between Darkest and Brightest by the result.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectVisibility : MonoBehaviour {

	public float Visibility;
	public LayerMask Layers;
	public static List<Light> lights;
	public static bool AddedLights;

	public Color Brightest;
	public Color Darkest;
	public Material BrightIndicate;
	public float MoveMult;

	public float DefaultAmbient=0.05f;

	void Awake(){
		// AddedLights is never set here, so each instance rescans the tagged lights. A tagged
		// object without a Light is skipped.
		if(!AddedLights)
		{
			lights=new List<Light>();
			
			GameObject [] lightObjects;
			
			lightObjects = GameObject.FindGameObjectsWithTag ("light");
			
			
			foreach (GameObject child in lightObjects)
			{
				Light obj = child.GetComponent<Light>();
				if(obj!=null) lights.Add(obj);
			}
		}
	}

	void Update () {
		SumLightVisibility();

		if(BrightIndicate!=null) {
			Brightest.a=1;
			Darkest.a=1;
			BrightIndicate.color = Color.Lerp(Darkest,Brightest,Visibility);
		}

		MoveMult=1;
	}

	private void SumLightVisibility(){

		Vector3 pos = transform.position;
		float lv=0;
		Visibility=0;

		for(int i=0;i<lights.Count;i++)
		{

			float intensity;
			Color clr=lights[i].color;
			// The average of r, g and b times half the light's intensity: a white light of
			// intensity 2 gives 1.
			intensity=(clr.r+lights[i].color.g+lights[i].color.b)/3*(lights[i].intensity*0.5f);

			if(lights[i].type == LightType.Directional)
			{
				Vector3 farPoint=pos;
				// A linecast back along the light's direction for 9999 units; any hit on Layers
				// counts as shade.
				farPoint=pos-lights[i].transform.forward*9999;

				if(IsShaded(pos,farPoint)==true) intensity=0;
			}
			else
			{
				float distance=Vector3.Distance(pos,lights[i].transform.position);
				// Quadratic falloff: at half the range the factor is 0.25, and at or beyond the
				// range it is 0.
				intensity*=Mathf.Pow((1-Mathf.Min(1,distance/lights[i].range)),2f);

				if(intensity>0.001f)
				{
					// Shadow rays are cast only for lights with shadows that still contribute more
					// than 0.001.
					if(lights[i].shadows == LightShadows.Hard || lights[i].shadows ==LightShadows.Soft){
						if(IsShaded(pos,lights[i].transform.position)==true) intensity=0;
					}
				}

			}

			Visibility+=intensity;

		}

		Visibility+=DefaultAmbient;
		// Update resets MoveMult to 1 after each use, so a value written between frames scales
		// only the next sum.
		Visibility*=MoveMult;
		Visibility=Mathf.Min(1,Visibility);
	}

	private RaycastHit hit;

	private bool IsShaded(Vector3 mypos, Vector3 lightpos){

		bool reval=false;
		hit=new RaycastHit();

		Physics.Linecast(mypos,lightpos,out hit,Layers);
		if(hit.transform)
		{
			reval=true;
		}

		return reval;
	}
}
