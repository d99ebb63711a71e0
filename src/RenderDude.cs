using UnityEngine;

/// <summary>
/// Renders cam into a square Res by Res texture with mipmaps and shows it through mat.
/// </summary>
public class RenderDude : MonoBehaviour {

	// Use this for initialization

	public Camera cam;
	public RenderTexture tex;
	public Material mat;
	public int Res=128;
	void Start () {
		tex=new RenderTexture(Res,Res,24);
		tex.useMipMap=true;

		cam.targetTexture=tex;
		mat.mainTexture=tex;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
