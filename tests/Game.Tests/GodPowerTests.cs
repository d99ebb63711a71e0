using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// God powers on the battle map. Key n selects power n-1 among the unlocked ones; N uses it:
// the wind lifts the soldiers in its beam, the nuke's wave kills what it reaches.
public class GodPowerTests : GameTest
{
    static ParticleSystem Gust => Device.Find("WindPart").GetComponent<ParticleSystem>();
    static AudioSource Howl => Device.Find("WindPart").GetComponent<AudioSource>();
    static int Blasts => Object.FindObjectsOfType<AudioSource>().Count(s => s.name == "ExplosionSound(Clone)");
    static bool Nuked(SpriteManager.Soldier s) => s.HP <= -90000;

    // Two companies of ten holding their ground, 65 apart; the camera starts above the first and
    // flies free once Space ends the opening cinematic.
    static CompanyAI[] HoldingCompanies()
    {
        Menu((1, 0, 10), (1, 1, 10));
        Device.Execute("set Orders1 1");
        Device.Execute("set Orders2 1");
        Place(1, 150, 150);
        Place(2, 150, 85);
        CompanyAI[] companies = StartAndSpawn();
        Press("Space", 5);
        return companies;
    }

    static void Press(string key, int frames = 2)
    {
        Device.Execute("key " + key);
        Engine.Run(frames);
    }

    // Turns the view with the mouse, as a player would, until it looks at the point.
    static void LookAt(Vector3 point)
    {
        for (int i = 0; i < 8; i++)
        {
            Transform cam = Camera.main.transform;
            Vector3 to = (point - cam.position).normalized, f = cam.forward;
            float yaw = Mathf.DeltaAngle(Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
            float pitch = (Mathf.Asin(to.y) - Mathf.Asin(f.y)) * Mathf.Rad2Deg;
            if (Mathf.Abs(yaw) < 0.2f && Mathf.Abs(pitch) < 0.2f) return;
            Device.Execute(System.FormattableString.Invariant($"mouse {yaw * 0.7f} {pitch * 0.7f}"));
            Engine.Run(40);
        }
    }

    static Vector3 Middle(CompanyAI company)
    {
        Vector3 sum = Vector3.zero;
        foreach (SpriteManager.Soldier s in company.Units) sum += s.Trans.Position;
        sum /= company.Units.Count;
        sum.y = 0;
        return sum;
    }

    static void StartAndLookAhead()
    {
        Press("K");
        Assert.True(InGameMenu.BattleStarted);
        LookAt(new Vector3(150, 0, 164));
    }

    // Holds N with the wind selected until a soldier of the company flies.
    static void Blow(CompanyAI company)
    {
        Press("2");
        Device.Execute("hold N");
        RunUntil(() => company.Units.Any(s => s.Flying), 300);
    }

    [Fact]
    public void TheWindLiftsOneCompanyAndTheNukeFlattensAnother()
    {
        CompanyAI[] companies = HoldingCompanies();
        CompanyAI near = companies[0], far = companies[1];
        var gi = Object.FindObjectsOfType<RenderGIPlane>().Single();
        var dn = Object.FindObjectsOfType<DayNightCycle>().Single();
        Assert.Equal(new[] { "None", "Wind", "Nuke" }, GodPowers.All.Select(p => p.Name));

        StartAndLookAhead();
        Blow(near);
        Engine.Run(40);
        Assert.Equal(13, Gust.emissionRate);
        Assert.True(Howl.volume > 0.5f);
        Assert.DoesNotContain(far.Units, s => s.Flying);
        Device.Execute("release N");
        Engine.Run(2);
        Assert.Equal(0, Gust.emissionRate);

        // Turn to the other company and drop the nuke on it.
        Vector3 aim = Middle(far);
        LookAt(aim);
        List<SpriteManager.Soldier> targets = far.Units.ToList(), spared = near.Units.ToList();
        int kills = near.EnemiesKilled + far.EnemiesKilled;
        Press("3");
        Press("N");
        Assert.Equal(3, Blasts);
        RunUntil(() => DeathShockWave.Bombs.Count > 0, 20);
        Assert.False(dn.enabled);
        Assert.True(Vector3.Distance(DeathShockWave.BCenter, aim) < 10);
        Assert.Single(Object.FindObjectsOfType<DestroyTime>(), d => d.name == "Explosion(Clone)");
        Engine.Run(10);
        Assert.Empty(DeathShockWave.Bombs);
        Assert.True(gi.SkyIntensity > 5);
        Assert.All(targets, s => Assert.True(Nuked(s)));
        Assert.DoesNotContain(spared, Nuked);
        Assert.True(Device.Find("Dust").GetComponent<PartielRender>().TotalDecals > 0);

        // The sky comes back and the nuke's kills are nobody's.
        Engine.Run(70);
        Assert.True(dn.enabled);
        Assert.Equal(1, gi.SkyIntensity, 3);
        Assert.Equal(kills, near.EnemiesKilled + far.EnemiesKilled);
    }

    [Fact]
    public void OnlyUnlockedPowersCanBeSelectedAndEachAnswersToItsOwnSlot()
    {
        Engine.LoadScene(Scenes.DesertCity);
        Engine.Run(2);
        // The library unlocks its three powers: keys 1 to 4 select, 5 to 8 do not.
        Assert.Equal(new[] { 0, 1, 2 }, GodPowers.Unlocked);
        Press("4");
        Assert.Equal(3, GodPowers.SelectedGodPower);
        foreach (string key in new[] { "5", "6", "7", "8" })
        {
            Press(key);
            Assert.Equal(3, GodPowers.SelectedGodPower);
        }
        Press("1");
        Assert.Equal(0, GodPowers.SelectedGodPower);

        // The count gates the keys: with two unlocked, key 4 is locked again.
        GodPowers.Unlocked.RemoveAt(2);
        Press("4");
        Assert.Equal(0, GodPowers.SelectedGodPower);
        Press("3");
        Assert.Equal(Scenes.NukeId, GodPowers.SelectedGodPower);

        // Holding N with the nuke selected leaves the wind still; with the wind it rises.
        Device.Execute("hold N");
        Engine.Run(30);
        Assert.Equal(0, Gust.emissionRate);
        Assert.Equal(0, Howl.volume);
        Press("2", 45);
        Assert.Equal(1, GodPowers.SelectedGodPower);
        Assert.Equal(13, Gust.emissionRate);
        Assert.Equal(1, Howl.volume);
        Device.Execute("release N");
        Engine.Run(10);
        Assert.Equal(0, Gust.emissionRate);
        Assert.True(Howl.volume < 1);
        Assert.Equal(0, Blasts);
    }

    [Fact]
    public void TheNukeWaitsForTheBattleAndSparesTheAirborneAndWhatLiesBeyondItsRange()
    {
        CompanyAI[] companies = HoldingCompanies();
        CompanyAI near = companies[0], far = companies[1];
        // The nuke before the battle starts does nothing.
        Press("3");
        Press("N", 20);
        Assert.Equal(0, Blasts);
        Assert.Empty(DeathShockWave.Bombs);

        StartAndLookAhead();
        Blow(near);
        Engine.Run(30);

        // Arm the nuke on the company with N still held for the wind, then blow on while it
        // falls: who is in the air when the wave passes lives through it.
        List<SpriteManager.Soldier> all = near.Units.ToList(), beyond = far.Units.ToList();
        Vector3 middle = Middle(near);
        Device.Execute("key 3");
        Engine.Run(1);
        Device.Execute("release N");
        Engine.Run(1);
        Assert.Equal(3, Blasts);
        Device.Execute("key 2");
        Device.Execute("hold N");
        var airborne = new HashSet<SpriteManager.Soldier>();
        bool Watch(bool done)
        {
            airborne.UnionWith(all.Where(s => s.Flying));
            return done;
        }
        RunUntil(() => Watch(DeathShockWave.Bombs.Count > 0), 20);
        RunUntil(() => Watch(DeathShockWave.Bombs.Count == 0), 20);

        Assert.True(Vector3.Distance(DeathShockWave.BCenter, middle) < 20);
        Assert.Contains(all, s => !Nuked(s));
        Assert.All(all.Where(s => !Nuked(s)), s => Assert.Contains(s, airborne));
        Assert.All(all.Except(airborne), s => Assert.True(Nuked(s)));
        Assert.DoesNotContain(beyond, Nuked);
    }
}
