/*
 * Points the attached camera at a new Res×Res render texture with a replacement shader and
 * publishes it as _WATT. It publishes the camera's position and Depth each frame until it disables
 * itself.
 */
using UnityEngine;

public class WaterDepthRender : MonoBehaviour {

	public float Depth=2.0f;
	public int Res=2000;
	public RenderTexture texx;
	public Transform WaterObject;
	public Shader shad;
	int counter=0;
	// Use this for initialization
	void Start () {
	
		texx=new RenderTexture(Res,Res,1);
		GetComponent<Camera>().targetTexture=texx;
		GetComponent<Camera>().SetReplacementShader(shad,"RenderType");
		Shader.SetGlobalTexture("_WATT",texx);
		
	}
	
	// Update is called once per frame
	void Update () {
		counter++;
		Shader.SetGlobalVector("ycpos",transform.position);
		Shader.SetGlobalFloat("depthh",Depth);
		
		// On the third Update counter reaches 3, and both the camera and this script are disabled.
		if(counter>2){
			GetComponent<Camera>().enabled=false;
			enabled=false;
		}
	}
}
