using UnityEngine;

/// <summary>
/// Runs the clock of the day and turns the hour into sky and sun colours. The nine palette colours
/// (kept in step with the weather by WeatherGenerator) are blended by the sun's height, then written
/// to the GI sky, the sun light and CurrentSkyHor. Runs in edit mode too, so the sky shows there.
/// </summary>
[ExecuteInEditMode]
public class DayNightCycle : MonoBehaviour {

	public static bool SetTime;		// set by the battle menu: apply TimeSet on the next Awake
	public static int TimeSet;		// index of the menu's time-of-day dropdown
	public static float DayScale = 1;	// day-speed multiplier
	public static Color CurrentSkyHor;	// current horizon colour, read by WaterLight

	public float DayLength = 50;	// minutes of game time per 24 hours
	public float CurrentHour = 12;	// 0 <= CurrentHour < 24

	public Color SkyDayTop, SkyDayHor;
	public Color SkyMorningTop, SkyMorningHor;
	public Color SkyNightTop, SkyNightHor;
	public Color SunMorning, SunAfternoon, SunNight;

	public RenderGIPlane GI;
	public Light Sun;

	// Awake, not Start: WeatherGenerator reads CurrentHour in its own Awake, which comes after this
	// one (earlier in the scene, or in the Script Execution Order).
	void Awake () {
		if (Application.isPlaying && SetTime)
		{
			// The dropdown lists the whole hours 00:00 to 23:00, so the index is the hour; the
			// default PlayerPrefs "Time" of 6 starts the battle at 06:00, early morning.
			CurrentHour = Mathf.Repeat(TimeSet, 24);
			SetTime = false;
		}
	}

	void Update () {
		if (Application.isPlaying && DayLength > 0)
		{
			// Repeat wraps 24 back to 0, so the hour passes through (23, 24) on every day.
			// In minutes, a weather's sky blend (WeatherGenerator: 200/DayLength) settles well
			// within its hour.
			CurrentHour = Mathf.Repeat(CurrentHour + Time.deltaTime * DayScale * 24 / (DayLength * 60), 24);
		}

		// Sun height: 0 at 06:00 and 18:00, 1 at noon, -1 at midnight.
		float height = Mathf.Sin((CurrentHour - 6) / 24 * 2 * Mathf.PI);
		Color skyTop, skyHor, sun;
		if (height >= 0)
		{
			// Daytime: from the morning colours at sunrise and sunset to the day colours at noon.
			// SunAfternoon is the sun of full day (WeatherGenerator fills it from DaySunColor).
			skyTop = Color.Lerp(SkyMorningTop, SkyDayTop, height);
			skyHor = Color.Lerp(SkyMorningHor, SkyDayHor, height);
			sun = Color.Lerp(SunMorning, SunAfternoon, height);
		}
		else
		{
			// Night falls quickly: full night once the sun is a quarter below the horizon,
			// about 19:00 to 05:00.
			float night = Mathf.Clamp01(-height * 4);
			skyTop = Color.Lerp(SkyMorningTop, SkyNightTop, night);
			skyHor = Color.Lerp(SkyMorningHor, SkyNightHor, night);
			sun = Color.Lerp(SunMorning, SunNight, night);
		}

		if (GI)
		{
			GI.Skycolor = skyTop;
			GI.SkycolorHor = skyHor;
		}
		if (Sun)
		{
			Sun.color = sun;
			// One turn a day about this object's x axis: level at 06:00, straight down at noon.
			// Rotating this object turns the sun's path.
			Sun.transform.rotation = transform.rotation * Quaternion.Euler((CurrentHour - 6) / 24 * 360, 0, 0);
		}
		CurrentSkyHor = skyHor;
	}
}
