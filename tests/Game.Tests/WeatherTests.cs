using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// The menu's weather and hour reach the battle map; the day's plan, the sky, the rain and
// the wet ground follow the weather of the hour.
public class WeatherTests : GameTest
{
    // Colours as the scripts compare them: equal within rounding.
    static void Near(Color expected, Color actual) => Assert.True(expected == actual, expected + " vs " + actual);

    static WeatherGenerator Map()
    {
        Engine.LoadScene(Scenes.DesertCity);
        return Device.Find("Weather").GetComponent<WeatherGenerator>();
    }

    [Fact]
    public void TheMenusRainAtEightPmRainsOnTheNightBattleAndWetsTheGround()
    {
        Menu((1, 0, 10), (2, 1, 10));
        Device.Execute("set Weather 3");
        Device.Execute("set TimeD 20");
        Device.Execute("call BattleMenu StartBattle");
        RunUntil(() => Engine.ActiveScene == Scenes.DesertCity, 20);
        // The map has woken and nothing has started: the day was planned at the menu's hour.
        var weather = Device.Find("Weather").GetComponent<WeatherGenerator>();
        DayNightCycle day = weather.DayNight;
        Assert.Equal(20, day.CurrentHour);
        Assert.All(weather.Scheduale, w => Assert.Equal(2, w));
        Assert.Equal((2, 2), (weather.CurrentWeather, weather.TodaysDomWeather));
        Near(weather.Weathers[2].DaySkyTop, day.SkyDayTop);
        Assert.Equal(1, weather.RainSound.volume);

        var rain = new List<int>();
        var wet = new List<float>();
        for (int i = 0; i < 90; i++)
        {
            Engine.Frame();
            rain.Add(weather.RainPart.Amount);
            wet.Add(weather.GI.Wetness);
        }
        Assert.True(Printed("[GUI] Todays Weather: Mostly Rain With Some "));
        Assert.Equal(12000, weather.CurrentRain);
        // The rain builds up toward the weather's amount, and the ground gets wet behind it.
        Assert.Equal(rain.OrderBy(a => a), rain);
        Assert.InRange(rain.Last(), 11000, 12000);
        Assert.True(weather.RainPart.CurrentAmount > 10000);
        Assert.Equal(wet.OrderBy(w => w), wet);
        Assert.InRange(wet.Last(), 0.4f, 0.7f);
        // Its sound falls from full to its share of MaxRain.
        Assert.InRange(weather.RainSound.volume, 0.6f, 0.7f);
        // Night: the sky and sun are the rain's night colours, and so is the water's light.
        Assert.InRange(day.CurrentHour, 20.01f, 20.05f);
        Near(weather.Weathers[2].NightSkyTop, weather.GI.Skycolor);
        Near(weather.Weathers[2].NightSkyHor, weather.GI.SkycolorHor);
        Near(weather.Weathers[2].NightSunColor, day.Sun.color);
        Near(DayNightCycle.CurrentSkyHor, Device.Find("WaterLight").GetComponent<WaterLight>().MyLight.color);
    }

    [Fact]
    public void ARandomDayWalksAlongTheLinksAndNamesItsTwoMainWeathersAFixedOneHasOne()
    {
        WeatherGenerator weather = Map();
        // Awake turned the links into weighted tickets: each weather can stay as it is.
        for (int w = 0; w < 3; w++) Assert.Contains(w, weather.Weathers[w].Connections);
        for (int n = 0; n < 40; n++)
        {
            weather.GenerateWeatherNow = true;
            Engine.Frame();
            int[] plan = weather.Scheduale;
            int[] hours = Enumerable.Range(0, 3).Select(w => plan.Count(p => p == w)).ToArray();
            for (int h = 1; h < 24; h++)
            {
                Assert.Contains(plan[h], weather.Weathers[plan[h - 1]].Connections);
                // Clear and rain are not linked: the sky always clouds over in between.
                Assert.NotEqual(2, Math.Abs(plan[h] - plan[h - 1]));
            }
            Assert.Equal(hours, weather.Weathers.Select(w => w.AmountToday));
            int dom = weather.TodaysDomWeather, second = weather.TodaysSecondWeather;
            // The most hours wins, the lower index on a tie; the second is the best of the rest.
            Assert.Equal(Array.IndexOf(hours, hours.Max()), dom);
            if (hours[second] > 0 && second != dom)
                Assert.Equal(Enumerable.Range(0, 3).Where(w => w != dom).OrderByDescending(w => hours[w]).First(), second);
            Assert.True(Printed("[GUI] Todays Weather: Mostly " + weather.Weathers[dom].WeatherName + " With Some " + weather.Weathers[second].WeatherName2));
            Assert.Equal(plan[(int)weather.DayNight.CurrentHour], weather.CurrentWeather);
        }

        // A fixed weather fills the day; the second weather is whatever it was before.
        int before = weather.TodaysSecondWeather;
        WeatherGenerator.GenerateRandom = false;
        WeatherGenerator.StaticWeather = 1;
        weather.GenerateWeatherNow = true;
        Engine.Frame();
        Assert.All(weather.Scheduale, w => Assert.Equal(1, w));
        Assert.Equal((1, before, 24), (weather.TodaysDomWeather, weather.TodaysSecondWeather, weather.Weathers[1].AmountToday));
        Near(weather.Weathers[1].DaySkyTop, weather.DayNight.SkyDayTop);
    }

    // The drop model is combined anew each frame; the mesh it replaces is destroyed.
    [Fact]
    public void TheRainsDropMeshIsCombinedEachFrameAndTheOldOneDestroyed()
    {
        BGWeatherParticles rain = Map().RainPart;
        Engine.Frame();
        Mesh drop = rain.Mesh;
        Engine.Frame();
        Assert.True(drop == null);
        Assert.Equal(8, rain.Mesh.vertexCount);
    }

    [Fact]
    public void ARainyHourRainsWithinTheHourThenDriesAndTheNextDayIsPlannedOnce()
    {
        WeatherGenerator weather = Map();
        DayNightCycle day = weather.DayNight;
        BGWeatherParticles rain = weather.RainPart;
        // A clear day with one rainy hour at 13:00.
        Engine.Frame();
        for (int h = 0; h < 24; h++) weather.Scheduale[h] = h == 13 ? 2 : 0;
        day.CurrentHour = 12.5f;
        RunUntil(() => rain.Amount == 0 && day.SkyDayTop == weather.Weathers[0].DaySkyTop && weather.GI.Wetness < 0.01f, 400);

        day.CurrentHour = 12.999f;
        RunUntil(() => weather.CurrentWeather == 2, 10);
        Assert.Equal(12000, weather.CurrentRain);
        // The sky turns first; the rain starts only once it has.
        RunUntil(() => rain.Amount > 0, 300);
        Near(weather.Weathers[2].DaySkyTop, day.SkyDayTop);
        RunUntil(() => rain.Amount > 10000 && weather.GI.Wetness > 0.5f, 200);
        Assert.True(day.CurrentHour < 14, "the rain came after its hour, at " + day.CurrentHour);

        // 14:00 is clear again: the rain stops, its sound fades and the ground dries.
        day.CurrentHour = 13.999f;
        RunUntil(() => rain.Amount == 0, 300);
        Assert.True(weather.RainSound.volume < 0.05f, "rain volume " + weather.RainSound.volume);
        RunUntil(() => weather.GI.Wetness < 0.01f, 100);

        // Past 23:00 the next day is planned, once, until the clock has wrapped.
        day.CurrentHour = 23.5f;
        int[] today = weather.Scheduale;
        Engine.Frame();
        int[] tomorrow = weather.Scheduale;
        Assert.NotSame(today, tomorrow);
        Engine.Run(2);
        Assert.Same(tomorrow, weather.Scheduale);
        day.CurrentHour = 23.9999f;
        RunUntil(() => day.CurrentHour < 1, 5);
        day.CurrentHour = 23.5f;
        Engine.Frame();
        Assert.NotSame(tomorrow, weather.Scheduale);
    }
}
