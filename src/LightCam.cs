/*
 * Renders MyCam with a replacement shader into a square HDR render texture. Every frame it
 * publishes that texture, the object's position and axes, the orthographic size, a sky colour and
 * a per-texel grid size as global shader properties. It also runs in the editor.
 */
using UnityEngine;
[ExecuteInEditMode]
public class LightCam : MonoBehaviour {

	public Camera MyCam;
	public RenderTexture RendTex;
	public RenderTexture PosTex;
	public int Res=512;
	public bool CreateTextures;
	
	public Color SkyColor;
	
	public Shader RenderWith;
	// Use this for initialization
	void Start () {
		CreateTextures=true;
	}
	
	// Update is called once per frame
	void Update () {
		
		// Start sets CreateTextures, so the first Update builds both textures at Res. Setting the
		// flag again rebuilds them.
		if(CreateTextures==true){
			MyCam.SetReplacementShader(RenderWith,"RenderType");
			RendTex=new RenderTexture(Res,Res,1,RenderTextureFormat.DefaultHDR,RenderTextureReadWrite.Default);
			
			PosTex=new RenderTexture(Res,Res,1,RenderTextureFormat.DefaultHDR,RenderTextureReadWrite.Default);
			
			RendTex.useMipMap=false;
			PosTex.useMipMap=false;
			
			PosTex.filterMode=FilterMode.Point;
			RendTex.filterMode=FilterMode.Point;
			MyCam.targetTexture=RendTex;
			CreateTextures=false;
		}
		
		Debug.Log(transform.forward);
		Shader.SetGlobalTexture("Lightstex",RendTex);
		Shader.SetGlobalVector("lcampos",transform.position);
		Shader.SetGlobalVector("lcamright",transform.right);
		Shader.SetGlobalVector("lcamup",transform.up);
		Shader.SetGlobalFloat("lcsize",MyCam.orthographicSize);
		
		Shader.SetGlobalColor("SkyColor",SkyColor);
		// GridSize is orthographic size divided by Res, so a size of 256 at Res 512 gives 0.5.
		float gridsize=(MyCam.orthographicSize)/Res;
		Shader.SetGlobalFloat("GridSize",gridsize);
	}
}
