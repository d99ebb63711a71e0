using UnityEngine;

/// <summary>
/// Holds the sky light values of the custom GI (sky top and horizon colour, sky intensity) and the
/// ground wetness, and hands them to the shaders as globals every frame. DayNightCycle writes the
/// sky colours, WeatherGenerator the wetness, DeathShockWave overrides all sky values during a flash.
/// </summary>
[ExecuteInEditMode]
public class RenderGIPlane : MonoBehaviour {

	public Color Skycolor;
	public Color SkycolorHor;
	public float SkyIntensity = 1;
	public float Wetness;		// 0 dry .. about 0.7 soaked

	void Update () {
		// Own names, so they do not clash with LightCam's "SkyColor" or SunLightGI's globals.
		Shader.SetGlobalColor("GISkyColor", Skycolor);
		Shader.SetGlobalColor("GISkyColorHor", SkycolorHor);
		Shader.SetGlobalFloat("GISkyIntensity", SkyIntensity);
		Shader.SetGlobalFloat("GroundWetness", Wetness);
	}
}
