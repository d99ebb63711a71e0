using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// The battle's music, the crowd mixer, the listener's limiter and the impact sounds.
public class SoundTests : GameTest
{
    static AudioSource Source(string name) => Device.Find(name).GetComponent<AudioSource>();

    [Fact]
    public void TheMusicStartsWithTheBattleAndChangesSongsWithoutRepeatingOne()
    {
        Menu((1, 0, 10), (1, 1, 10));
        Device.Execute("set VolumeMusic 0.5");
        StartAndSpawn();
        AudioSource[] sources = { Source("music"), Source("music2") };
        Engine.Run(10);
        Assert.DoesNotContain(sources, s => s.isPlaying);

        Device.Execute("key K");
        Engine.Run(3);
        Assert.True(sources[0].isPlaying);
        Assert.Equal(0.5f, sources[0].volume);
        var played = new List<AudioClip> { sources[0].clip };
        for (int change = 0; change < 6; change++)
        {
            AudioSource from = sources[change % 2], to = sources[1 - change % 2];
            Device.Execute("inspect MusicPlayer(Clone) SkipToEnd true");
            // One second before the end fade (once the last fade is over) the next song starts on
            // the other source.
            RunUntil(() => to.isPlaying, 150);
            played.Add(to.clip);
            Engine.Run(30);
            Assert.InRange(to.volume, 0.2f, 0.3f);
            Assert.InRange(from.volume, 0.2f, 0.3f);
            RunUntil(() => !from.isPlaying, 40);
            Assert.Equal(0.5f, to.volume);
        }
        Assert.Subset(Object.FindObjectsOfType<MusicPlayer>().Single().Songs.ToHashSet(), played.ToHashSet());
        for (int i = 1; i < played.Count; i++) Assert.NotSame(played[i - 1], played[i]);
    }

    [Fact]
    public void TheCrowdCheersRunsAndClashesAsTheCompaniesFight()
    {
        Menu((1, 0, 20), (1, 1, 20));
        StartAndSpawn();
        CrowdSounds crowd = Object.FindObjectsOfType<CrowdSounds>().Single();
        AudioLimit limiter = Camera.main.GetComponent<AudioLimit>();
        AudioSource[] all = { crowd.CheerMed, crowd.CheerLoud, crowd.CheerFight, crowd.CheerFightSmall, crowd.Running, crowd.Swords, crowd.SwordsSmall };
        Assert.All(all, s => Assert.Equal(0, s.volume));
        Vector3 start = crowd.transform.position;
        bool quiet = true;
        void Frames(int n) { for (int i = 0; i < n; i++) { Engine.Frame(); quiet &= AudioListener.volume <= limiter.Goal; } }

        Device.Execute("key K");
        Frames(5);
        // The charge: a loud cheer for about two seconds.
        Assert.True(crowd.CheerLoud.volume > 0);
        Frames(70);
        Assert.False(CrowdSounds.CheeringLoud);
        Assert.Equal(0, crowd.CheerLoud.volume);
        RunUntil(() => crowd.Running.volume > 0, 600);
        RunUntil(() => crowd.Swords.volume > 0, 900);
        Assert.True(crowd.unitsFighting > 10);
        Assert.True(quiet);
        // The emitter has gone to where the units are.
        Assert.True(Vector3.Distance(start, crowd.transform.position) > 10);
        Assert.True(Vector3.Distance(crowd.averagePosition, crowd.transform.position) < 5);

        // Slow motion lowers every pitch with the time scale.
        Device.Execute("key P");
        Frames(10);
        Assert.True(Time.timeScale < 1);
        Assert.All(all, s => Assert.Equal(Time.timeScale, s.pitch, 4));
    }

    [Fact]
    public void TheCrowdKeepsItsPlaceWhileTheViewIsFarFromEveryUnit()
    {
        Menu((1, 0, 10), (1, 1, 10));
        Place(1, 100, 100);
        Place(2, 115, 100);
        StartAndSpawn();
        CrowdSounds crowd = Object.FindObjectsOfType<CrowdSounds>().Single();
        Device.Execute("key Space");
        Engine.Run(5);
        // The view flies to the far corner of the map, high above it, out of every unit's range.
        string[] keys = { "LeftShift", "D", "W", "Q" };
        foreach (string k in keys) Device.Execute("hold " + k);
        Engine.Run(300);
        foreach (string k in keys) Device.Execute("release " + k);
        Engine.Run(30);
        Assert.Equal(0, crowd.unitsInRange);
        Assert.True(Vector3.Distance(new Vector3(108, 1, 100), crowd.transform.position) < 15, crowd.transform.position.ToString());
    }

    [Fact]
    public void OnlyTheFirstFourImpactsOfAVolleySoundAndTheLimiterCutsThem()
    {
        Engine.LoadScene(Scenes.SoundDemo);
        AudioLimit limiter = Camera.main.GetComponent<AudioLimit>();
        RunUntil(() => Object.FindObjectsOfType<ImpactSound>().Length == 6, 10);
        Engine.Run(2);
        ImpactSound[] volley = Object.FindObjectsOfType<ImpactSound>();
        AudioSource[] playing = volley.Select(i => i.GetComponent<AudioSource>()).Where(s => s.isPlaying).ToArray();
        Assert.Equal(4, playing.Length);
        Assert.All(playing, s => Assert.Contains(s.clip, volley[0].Sounds));
        Assert.All(volley, i => Assert.Equal(0.8f, i.GetComponent<AudioSource>().volume));
        // Four together peak over the goal: the listener is turned down, never up past it.
        Assert.True(AudioListener.volume < limiter.Goal);

        // A quarter second on they no longer count, so the late bullet's impact sounds.
        RunUntil(() => volley.All(i => i.tag == "Untagged"), 10);
        RunUntil(() => Object.FindObjectsOfType<ImpactSound>().Length == 7, 20);
        Engine.Run(1);
        ImpactSound late = Object.FindObjectsOfType<ImpactSound>().Except(volley).Single();
        Assert.True(late.GetComponent<AudioSource>().isPlaying);
        RunUntil(() => volley.All(i => !i), 50);
        RunUntil(() => AudioListener.volume == limiter.Goal, 30);

        // K and C switch the ambience loops.
        Device.Execute("key K");
        Engine.Run(2);
        Assert.False(Source("Wind").enabled);
        Assert.True(Source("Birds").enabled);
        Device.Execute("key C");
        Device.Execute("key K");
        Engine.Run(2);
        Assert.True(Source("Wind").enabled);
        Assert.False(Source("Birds").enabled);
    }

    [Fact]
    public void BulletsHittingATeamHealthTargetDamageItByDistance()
    {
        TeamHealth.initalized = false;
        Engine.LoadScene(Scenes.SoundDemo);
        var wall = Device.Find("Wall").AddComponent<TeamHealth>();
        foreach (Projectile bullet in Object.FindObjectsOfType<Projectile>()) bullet.Blood = bullet.Impact;
        Engine.Run(60);
        Assert.Empty(Object.FindObjectsOfType<Projectile>());
        // Six bullets from 14.5 away lose a tenth of their 10, the late one from 54.5 three tenths.
        Assert.Equal(100 - 6 * 9 - 7, wall.CurrentHealth);
    }

    [Fact]
    public void BulletsOpenInTheEditorStayAsTheyAre()
    {
        // The demo is played for a moment, then opened in the editor.
        Engine.LoadScene(Scenes.SoundDemo);
        Engine.Run(1);
        Engine.EditMode = true;
        Engine.LoadScene(Scenes.SoundDemo);
        Projectile bullet = Device.Find("Bullet1").GetComponent<Projectile>();
        Engine.Run(40);
        Assert.True(bullet);
        Assert.Equal((500f, new Vector3(-6, 1.5f, 0)), (bullet.Speed, bullet.transform.position));
    }
}
