/*
 * Drives a day's weather by building a 24-hour schedule of indices into Weathers, then easing
 * DayNight's sky and sun colors, the rain particle count, the rain volume and GI wetness each
 * frame toward the weather scheduled for the current hour. Awake first expands every weather's
 * Connections into a weighted list, which GenerateDayWeather walks hour by hour. ChangeWeather
 * sets new targets whenever the hour's entry changes, and Update fades toward them.
 * InitializeWeather snaps the colors at once, a new schedule is drawn once as the hour passes 23,
 * and OnGUI reports the day's two most frequent weathers.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeatherGenerator : MonoBehaviour
{
    public DayNightCycle DayNight;

    /// <summary>
    /// One weather's target colors and rain. Connections is a weighted list of weathers that may
    /// follow this one, so duplicate entries raise the odds. Common adds weight in Awake,
    /// RainAmount is the particle target, and AmountToday counts this weather's hours in the
    /// current schedule.
    /// </summary>
    [System.Serializable]
    public class WeatherColor
    {
        public string WeatherName;
        public string WeatherName2;
        public Color DaySkyTop;
        public Color DaySkyHor;
        public Color MornSkyTop;
        public Color MornSkyHor;
        public Color NightSkyTop;
        public Color NightSkyHor;
        public Color DaySunColor;
        public Color MornSunColor;
        public Color NightSunColor;
        public List<int> Connections;
        public int RainAmount;
        public int AmountToday;
        public int Common;
    }
    public RenderGIPlane GI;

    public int CurrentWeather;
    /// <summary>
    /// Every hour gets this weather when GenerateRandom is false, and it is each hour's default
    /// before a random draw.
    /// </summary>
    public static int StaticWeather;
    int LastWeather;

    public WeatherColor[] Weathers;
    public WeatherColor LastWeatherCol;
    public WeatherColor CurrentWeatherCol;
    public Transform RainPrefab;
    public BGWeatherParticles RainPart;
    public AudioSource RainSound;
    public int CurrentRain;
    /// <summary>
    /// Holds 24 hourly slots of Weathers indices, read with DayNight's hour truncated to int. They
    /// are inspector-set unless RandomWeather or the midnight regeneration fills them.
    /// </summary>
    public int[] Scheduale;
    public bool RandomWeather;
    public static bool GenerateRandom = true;
    bool GenWeather;
    public int TodaysDomWeather;
    public int TodaysSecondWeather;

    public float TransitionTime = 4;
    public int MaxRain = 20000;
    public bool GenerateWeatherNow;

    public bool NoParticleLimit;
    public bool NoWet;
    public bool GiveMeWeather;

    void Awake()
    {
        RainPrefab.gameObject.SetActive(false);
        // Each link from weather i appends i Common times to the linked weather, skipping
        // self-links, and i then gets itself Common+1 times, so a higher Common makes a weather
        // likelier to be entered and to persist. Example: weather 0 with Common 2 and Connections
        // [1] gives weather 1 two extra 0 entries and turns its own list into [1,0,0,0]. Entries
        // appended to a later weather are walked again when that weather's turn comes.
        for (int i = 0; i < Weathers.Length; i++)
        {
            for (int w = 0; w < Weathers[i].Connections.Count; w++)
            {
                for (int o = 0; o < Weathers[i].Common; o++)
                {
                    if (i != Weathers[i].Connections[w])
                    {
                        Weathers[Weathers[i].Connections[w]].Connections.Add(i);
                    }
                }

            }
            for (int o = 0; o < Weathers[i].Common + 1; o++)
            {
                Weathers[i].Connections.Add(i);

            }
        }

        // Longer days give a slower fade rate; a DayLength of 50 gives 4.
        TransitionTime = 200 / DayNight.DayLength;
        CurrentWeatherCol = Weathers[CurrentWeather];
        GenWeather = true;
        if (RandomWeather)
        {
            GenerateDayWeather();
        }
        // LastWeather starts at 0, so unless this hour's weather is index 0, the first Update
        // calls ChangeWeather to load the rain and color targets.
        CurrentWeather = Scheduale[(int)DayNight.CurrentHour];

    }
    void Update()
    {
        CurrentWeather = Scheduale[(int)DayNight.CurrentHour];
        if (LastWeather != CurrentWeather)
        {
            ChangeWeather();
        }
        // Only the day top sky color is tested, so the fade branch runs until it matches the
        // target; a weather sharing that color goes straight to the else branch.
        if (DayNight.SkyDayTop != CurrentWeatherCol.DaySkyTop)
        {
            DayNight.SkyDayTop = Color.Lerp(DayNight.SkyDayTop, CurrentWeatherCol.DaySkyTop, Time.deltaTime * TransitionTime);
            DayNight.SkyDayHor = Color.Lerp(DayNight.SkyDayHor, CurrentWeatherCol.DaySkyHor, Time.deltaTime * TransitionTime);

            DayNight.SkyMorningTop = Color.Lerp(DayNight.SkyMorningTop, CurrentWeatherCol.MornSkyTop, Time.deltaTime * TransitionTime);
            DayNight.SkyMorningHor = Color.Lerp(DayNight.SkyMorningHor, CurrentWeatherCol.MornSkyHor, Time.deltaTime * TransitionTime);

            DayNight.SkyNightTop = Color.Lerp(DayNight.SkyNightTop, CurrentWeatherCol.NightSkyTop, Time.deltaTime * TransitionTime);
            DayNight.SkyNightHor = Color.Lerp(DayNight.SkyNightHor, CurrentWeatherCol.NightSkyHor, Time.deltaTime * TransitionTime);


            DayNight.SunAfternoon = Color.Lerp(DayNight.SunAfternoon, CurrentWeatherCol.DaySunColor, Time.deltaTime * TransitionTime);
            DayNight.SunMorning = Color.Lerp(DayNight.SunMorning, CurrentWeatherCol.MornSunColor, Time.deltaTime * TransitionTime);
            DayNight.SunNight = Color.Lerp(DayNight.SunNight, CurrentWeatherCol.NightSunColor, Time.deltaTime * TransitionTime);
            // Only a falling rain target is eased here, while rising rain waits for the colors to
            // settle in the else branch.
            if (CurrentRain < RainPart.Amount)
            {
                // Volume is the rain target's share of MaxRain, so a RainAmount of 10000 with
                // MaxRain 20000 gives 0.5.
                float NewRainSound = ((float)CurrentRain / (float)MaxRain);
                RainSound.volume = Mathf.Lerp(RainSound.volume, NewRainSound, Time.deltaTime * TransitionTime);
                if (!NoParticleLimit)
                {
                    RainPart.Amount = (int)Mathf.Lerp((float)RainPart.Amount, (float)CurrentRain, Time.deltaTime * TransitionTime * 0.8f);


                }
            }
        }

        else
        {
            // This step is taken per frame, not scaled by deltaTime; a TransitionTime of 4 closes
            // 4% of the gap to 0.7 each frame.
            if (RainPart.Amount > 0 && !NoWet)
            {
                GI.Wetness = Mathf.Lerp(GI.Wetness, 0.7f, TransitionTime * 0.01f);
            }
            else
            {
                GI.Wetness = Mathf.Lerp(GI.Wetness, 0, TransitionTime * 0.05f);
            }

            if (CurrentRain > RainPart.Amount)
            {
                float NewRainSound = ((float)CurrentRain / (float)MaxRain);
                RainSound.volume = Mathf.Lerp(RainSound.volume, NewRainSound, Time.deltaTime * TransitionTime * 0.2f);
                RainPart.Amount = (int)Mathf.Lerp((float)RainPart.Amount, (float)CurrentRain, Time.deltaTime * TransitionTime);
            }
            else
            {
                // The truncated Lerp closes in on zero ever more slowly, so small remainders are
                // cleared outright.
                if (RainPart.Amount <= 1000 && !NoParticleLimit)
                {
                    RainPart.Amount = 0;
                }
            }
        }


        // GenWeather latches so the schedule is drawn once per stretch past hour 23 and re-armed
        // once the hour falls back.
        if (DayNight.CurrentHour > 23)
        {
            if (GenWeather)
            {
                GenerateDayWeather();
                GenWeather = false;
            }

        }
        else
        {
            GenWeather = true;
        }
        // GenerateWeatherNow and GiveMeWeather are one-shot triggers that reset themselves after
        // running.
        if (GenerateWeatherNow)
        {
            GenerateDayWeather();
            GenerateWeatherNow = false;
        }

        if (GiveMeWeather)
        {
            InitializeWeather();
            GiveMeWeather = false;

        }

    }



    void ChangeWeather()

    {
        // Recording LastWeather makes this run once per change, and Update then fades from the
        // present values to these targets.
        LastWeather = CurrentWeather;
        CurrentRain = Weathers[CurrentWeather].RainAmount;
        CurrentWeatherCol = Weathers[CurrentWeather];
        if (Weathers[CurrentWeather].RainAmount > 0)
        {
        }






    }



    void GenerateDayWeather()
    {

        Scheduale = new int[24];
        for (int y = 0; y < Weathers.Length; y++)
        {
            Weathers[y].AmountToday = 0;

        }
        for (int j = 0; j < 24; j++)
        {
            Scheduale[j] = StaticWeather;
            if (GenerateRandom)
            {
                if (j > 0)
                {

                    // Each hour is drawn from the previous hour's weighted Connections list, so
                    // the day drifts along linked weathers. Random.value can return 1.0, so the
                    // index is capped at the last entry.
                    Scheduale[j] = Weathers[Scheduale[j - 1]].Connections[Mathf.Min((int)(Weathers[Scheduale[j - 1]].Connections.Count * Random.value), Weathers[Scheduale[j - 1]].Connections.Count - 1)];
                }
                else
                {
                    // The first hour is uniform over all weathers. With 4 weathers, a value of 0.6
                    // gives 2, and a value of 1.0 gives 4, capped to 3.
                    Scheduale[j] = Mathf.Min((int)(Random.value * Weathers.Length), Weathers.Length - 1);
                }
                Weathers[Scheduale[j]].AmountToday++;
            }
            else
            {
                Weathers[StaticWeather].AmountToday++;

            }


        }
        // Only a strictly higher count wins, so ties go to the lower index; counts [10,10,4] make
        // 0 dominant and 1 second.
        int HigValue = 0;
        int HigValue2 = 0;
        for (int h = 0; h < Weathers.Length; h++)
        {
            if (Weathers[h].AmountToday > HigValue)
            {
                TodaysDomWeather = h;
                HigValue = Weathers[h].AmountToday;
            }
        }
        // If one weather fills all 24 hours, nothing beats HigValue2 of 0 and TodaysSecondWeather
        // keeps its previous value.
        for (int h = 0; h < Weathers.Length; h++)
        {
            if (Weathers[h].AmountToday > HigValue2 && h != TodaysDomWeather)
            {
                TodaysSecondWeather = h;
                HigValue2 = Weathers[h].AmountToday;
            }
        }
        // LastWeather is left alone, so a differing weather still reaches ChangeWeather on the
        // next Update to set its rain.
        CurrentWeather = Scheduale[(int)DayNight.CurrentHour];
        CurrentWeatherCol = Weathers[CurrentWeather];
        InitializeWeather();
    }


    void InitializeWeather()
    {


        // Copying the colors directly makes Update's color test match, which skips the fade and
        // moves it to the rain and wetness branch.
        DayNight.SkyDayTop = CurrentWeatherCol.DaySkyTop;
        DayNight.SkyDayHor = CurrentWeatherCol.DaySkyHor;

        DayNight.SkyMorningTop = CurrentWeatherCol.MornSkyTop;
        DayNight.SkyMorningHor = CurrentWeatherCol.MornSkyHor;

        DayNight.SkyNightTop = CurrentWeatherCol.NightSkyTop;
        DayNight.SkyNightHor = CurrentWeatherCol.NightSkyHor;

        DayNight.SunAfternoon = CurrentWeatherCol.DaySunColor;
        DayNight.SunMorning = CurrentWeatherCol.MornSunColor;
        DayNight.SunNight = CurrentWeatherCol.NightSunColor;
        // For weather index 2 only, the rain sound also jumps to full volume.
        if (CurrentWeather == 2)
        {
            RainSound.volume = 1;
        }
    }
    void OnGUI()
    {
        // The forecast label appears only in English, and the god power hint only during an
        // unfinished battle outside FPS mode.
        if (!InGameMenu.Cinimatic && !ExtendedFlycam.Loading)
        {
            if (Languages.SelectedLanguage == (int)LanguageSelect.English)
            {
                GUI.Label(new Rect(4, 400, 800, 33), "Todays Weather: Mostly " + Weathers[TodaysDomWeather].WeatherName + " With Some " + Weathers[TodaysSecondWeather].WeatherName2);
            }
            if (!FPSActivation.FpsModeActive && InGameMenu.BattleStarted && !CompanyAI.BattleOver)
            {
                GUI.Label(new Rect(Screen.width / 2 - 200, Screen.height - 40, 900, 33), "Press " + CustomControl.GodP + " To Use Selected Godpower(" + GodPowers.All[GodPowers.SelectedGodPower].Name + ")");
            }


        }
    }
}
