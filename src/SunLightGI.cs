/*
 * Drives one orthographic camera, Cam, that looks along the sun from behind the main camera and
 * renders into three render textures: close depth, far depth and global illumination. Each frame
 * it pushes shader keywords, cloud settings and sun data as globals. It time-shares Cam between a
 * GI pass every fifth frame, a close depth pass every UpdateTime seconds (every frame when
 * Dynamic) and a wider distant pass every DistantShadowUpdateTime seconds. Missing or requested
 * render textures are rebuilt at Res by Res. It also runs in the editor, where its timers advance
 * per frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SunLightGI : MonoBehaviour {

	public float GILOD=4;
	public bool UpdateGI;
	int upgi;
	public float UpdateTime=5;
	public int ShadowSettings;

	public bool Dynamic;

	public LayerMask StaticSetting;
	public LayerMask DynamicSetting;
	float counter;
	public float DistantShadowUpdateTime=8;
	float dcounter;
	public float DistantShadowSizeMult=5;
	public Light MyLight;
	public Camera Cam;
	public Shader DepthShader;
	public bool NewRenderTex;
	public float CloseShadowRange=50;
	public float TerrainBias = 10f;
	public float DistChange=5;
	public bool EnableShadows = true;
	public bool EnableSun = true;
	public bool SoftShadows=true;
	public bool DistantShadows=true;
	public Material TexTest;
	public int Res=1024;
	public GameObject UnityLight;
	public bool DisplayShadowType;
	float fps;
	int SunMode;
	public Texture CloudMap;
	public float CloudTile = 0.001f;
	public float CloudMoveSpeed=20;
	public float CloudPower=1.8f;
	public float CloudStrength=0.2f;
	public float SoftnessSpread = 2;


	public RenderTexture CloseDepth;
	public RenderTexture GI;
	public RenderTexture FarDepth;
	// Use this for initialization
	void Start () {
		if (Application.isPlaying)
		{
			NewRenderTex = true;
		}
		LastCam = Camera.main.transform.position;
	
	}
	public float cloudoff;
	Vector3 LastCam;
	// Update is called once per frame
	void Update () {
		// upgi counts 1 to 5 and then resets, so UpdateGI is true on one frame in five.
		upgi++;
		if (upgi > 4)
		{
			UpdateGI = true;
			upgi = 0;
		}
		else
		{
			UpdateGI = false;

		}


		if (MyLight)
		{
			transform.rotation = MyLight.transform.rotation;
		}
		// The anchor follows the main camera only in steps larger than DistChange, so small moves
		// do not shift the shadow maps.
		if (Vector3.Distance(LastCam,Camera.main.transform.position)>DistChange)
		{
			LastCam = Camera.main.transform.position;
		}
		transform.position = LastCam;
		// Cam sits back along the sun direction by CloseShadowRange times DistantShadowSizeMult,
		// 50 times 5 = 250 units with the defaults.
		transform.position -= (transform.forward * (CloseShadowRange * DistantShadowSizeMult));
		fps = 1 / Time.deltaTime;

		if (EnableShadows)
		{
			
			Shader.EnableKeyword("ShadOn");
		}
		
		
		else
		{
			if (Cam.enabled)
			{
				Cam.enabled = false;
			}

			Shader.DisableKeyword("ShadOn");
		}
		if (EnableSun)
		{
			Shader.EnableKeyword("SunOn");
		}
		else
		{
			if (Cam.enabled)
			{
				Cam.enabled = false;
			}
			Shader.DisableKeyword("SunOn");
		}
		if (SoftShadows)
		{
			Shader.EnableKeyword("SoftShadOn");

		}
		else
		{
			Shader.DisableKeyword("SoftShadOn");
		}
		if (DistantShadows)
		{
			Shader.EnableKeyword("DistShadOn");
		}
		else
		{
			Shader.DisableKeyword("DistShadOn");
		}
		Shader.SetGlobalTexture("CloudShadows", CloudMap);
		Shader.SetGlobalFloat("CloudMove", cloudoff);
		Shader.SetGlobalFloat("CloudTile", CloudTile);

		Shader.SetGlobalFloat("CloudPower", CloudPower);
		Shader.SetGlobalFloat("CloudStrength", CloudStrength);
		Shader.SetGlobalFloat("SoftSpread", SoftnessSpread);
		Shader.SetGlobalFloat("TerrainBias", TerrainBias);
		Shader.SetGlobalFloat("GILOD", GILOD);
		Vector3 campos = Camera.main.transform.position;
		// SunPosGI is the main camera's current position pushed the same distance forward along
		// the sun direction, not the stepped anchor.
		campos += (transform.forward * (CloseShadowRange * DistantShadowSizeMult));
		Shader.SetGlobalVector("SunPosGI", campos);




		if (Application.isPlaying)
		{
		cloudoff -= CloudMoveSpeed * DayNightCycle.DayScale * Time.deltaTime;

		}


		if (TexTest)
		{
			TexTest.mainTexture = Cam.targetTexture;
		}
		// In static mode Cam is switched off once counter has moved past zero, and only the pass
		// blocks below turn it back on.
		if ((counter > 0) &(Cam.enabled)&(!Dynamic))
		{
			Cam.enabled = false;
		}
		// In the editor, counter gains a whole UpdateTime per frame, making every frame a close
		// pass, and dcounter gains half a period, making every second frame a distant one.
		if (!Application.isPlaying)
		{
			counter += UpdateTime;
			dcounter += DistantShadowUpdateTime * 0.5f;
		}
		else
		{
			counter += Time.deltaTime;
			dcounter += Time.deltaTime;
		}
		// DistantFrame true means a close pass may run: either distant shadows are off or the
		// distant pass is not due; a GI frame blocks both passes.
		bool DistantFrame=false;
		if (DistantShadows)
		{
			if (dcounter < DistantShadowUpdateTime)
			{
				DistantFrame = true;
			}
		}
		else//if not distant 
		{
			DistantFrame = true;
		}
		if (UpdateGI)
		{
			DistantFrame = false;
		}
		// GI renders with normal shaders; other frames use DepthShader as a replacement keyed by
		// the RenderType tag.
		if (UpdateGI)
		{
			Cam.enabled = true;
			Cam.orthographicSize = CloseShadowRange;
			Cam.targetTexture = GI;
			Cam.GetComponent<Camera>().ResetReplacementShader();
			Shader.SetGlobalTexture("SunGI", GI);
		}
		else
		{
			Cam.GetComponent<Camera>().SetReplacementShader(DepthShader, "RenderType");

		}
		if (DistantFrame)//if is the time for close up update
		{//set cams
			if (counter >= UpdateTime | Dynamic)
			{
				
					Shader.SetGlobalVector("PlayerPos", Camera.main.transform.position);
					Shader.DisableKeyword("FarOn");//shooses which depth to use

					counter = 0;
					Cam.orthographicSize = CloseShadowRange;
					Cam.targetTexture = CloseDepth;
					if (EnableShadows)
					{
						Cam.enabled = true;
					}
					if (Dynamic)
					{
						Cam.cullingMask = DynamicSetting;
					}
					else
					{
						Cam.cullingMask = StaticSetting;
					}
			}
		}
		if (!UpdateGI)//if doing shadows
		{
			// The distant pass widens Cam by DistantShadowSizeMult, publishes the sun transform
			// under the Far names and sets FarOn so shaders read FarDepth.
			if ((dcounter >= DistantShadowUpdateTime) & DistantShadows)
			{
				Shader.SetGlobalTexture("SunFarDepth", FarDepth);
				Shader.SetGlobalFloat("DistantShadowSizeMult", DistantShadowSizeMult);
				Shader.SetGlobalVector("SunFarDirection", transform.forward);
				Shader.SetGlobalVector("SunFarPos", transform.position);
				Shader.SetGlobalVector("SunFarRight", transform.right);
				Shader.SetGlobalVector("SunFarUp", transform.up);
				Shader.EnableKeyword("FarOn");
				Cam.enabled = true;
				Cam.orthographicSize = CloseShadowRange * DistantShadowSizeMult;
				Cam.targetTexture = FarDepth;

				dcounter = 0;
			}
		}

		if (MyLight)
		{//if camera has no target texture or new ones are requested, remake the render textures
			if (((!Cam.targetTexture)|NewRenderTex))
			{
				if (CloseDepth)
				{
					Destroy(CloseDepth);
				}
				if (FarDepth)
				{
					Destroy(FarDepth);
				}

				// Setting counter to UpdateTime makes the next frame a close pass, and dcounter
				// 0.4 below its period brings the distant pass about 0.4 s later in play mode.
				counter = UpdateTime;
				dcounter = DistantShadowUpdateTime-.4f;
			
				//close depth
				CloseDepth = new RenderTexture(Res, Res, 1, RenderTextureFormat.ARGBFloat, RenderTextureReadWrite.Default);
				CloseDepth.useMipMap = true;
				CloseDepth.filterMode = FilterMode.Point;
				//distant
				FarDepth = new RenderTexture(Res, Res, 1, RenderTextureFormat.ARGBFloat, RenderTextureReadWrite.Default);
				FarDepth.useMipMap = true;
				FarDepth.filterMode = FilterMode.Point;
				//global illumination
				GI = new RenderTexture(Res, Res, 1, RenderTextureFormat.ARGBFloat, RenderTextureReadWrite.Default);
				GI.useMipMap = true;
				GI.filterMode = FilterMode.Point;
				Cam.targetTexture = CloseDepth;
				NewRenderTex = false;
			}
			// counter is zero only on a frame where the close pass has just reset it, so these sun
			// transform globals match the depth map being rendered.
			if (counter <= 0)//if close up updates
			{
				Shader.SetGlobalVector("SunDirection", transform.forward);
				Shader.SetGlobalVector("SunPos", transform.position);
				Shader.SetGlobalVector("SunRight", transform.right);
				Shader.SetGlobalVector("SunUp", transform.up);
			}

			Shader.SetGlobalFloat("SunBrightness", MyLight.intensity);
			Shader.SetGlobalFloat("SunCamSize", CloseShadowRange);
			Shader.SetGlobalInt("SunRes", Res);

			Shader.SetGlobalColor("SunColor", MyLight.color);

			Shader.SetGlobalTexture("SunDepth", CloseDepth);
		}




	}
	void OnGUI()
	{
		// FPS is the reciprocal of the last frame's delta time, so a 0.02 s frame shows 50.
		GUI.Label(new Rect(0, 60, 200, 30), "FPS: " + (int)fps);
	}
}
