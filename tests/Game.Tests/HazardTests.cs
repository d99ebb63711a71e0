using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// The hazards of the map "VolcanoPass" start by themselves: lava flows down the volcano,
// burns the cells it covers and cools; an avalanche drops rocks that crush; a portal pair carries
// units across.
public class HazardTests : GameTest
{
    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    static UnitGrid.GridPoint Cell(Vector3 p) => UnitGrid.TheGrid[UnitGrid.GetGridPosition(p)];
    static float Ground(Vector3 p) => Cell(p).GroundHeight;

    [Fact]
    public void LavaFlowsDownBurnsAndCoolsWhileAnAvalancheFalls()
    {
        Engine.LoadScene(Scenes.VolcanoPass);
        Engine.Run(1);
        var west = Device.Find("PortalWest").GetComponent<Portal>();
        var east = Device.Find("PortalEast").GetComponent<Portal>();
        Assert.Same(west, UnitGrid.TheGrid[west.GridPoint].port);
        Assert.Same(east, UnitGrid.TheGrid[east.GridPoint].port);

        // The lava starts at the crater and runs downhill until the flat stops it.
        LavaFlow head = All<LavaFlow>().Single();
        Vector3 start = head.transform.position, end = start;
        Assert.True(Vector3.Distance(start, Device.Find("Crater").transform.position) < 2);
        LavaSettle first = null;
        var seen = new HashSet<KillUnitCollision>();
        var glows = new List<float>();
        RunUntil(() =>
        {
            if (!head) return true;
            end = head.transform.position;
            // The first segment glows with the shared lava; from 9 s its own copy fades.
            first ??= All<LavaSettle>().FirstOrDefault();
            Material lit = first ? first.GetComponent<Renderer>().sharedMaterial : null;
            if (lit != null && lit != LavaSettle.solid) glows.Add(lit.GetFloat("emis"));
            // Until the first expires, every segment that has run burns its cell; four cells
            // aside nothing burns.
            if (seen.All(k => k.enabled))
                Assert.All(seen, k => Assert.Equal(1000, Cell(k.transform.position).DamageZone));
            seen.UnionWith(All<KillUnitCollision>());
            Assert.Equal(0, Cell(head.transform.position + new Vector3(4, 0, 0)).DamageZone);
            return false;
        }, 900);
        Assert.NotEmpty(seen);
        Assert.InRange(end.z, 200, 222);
        Assert.True(end.y < start.y - 10);
        Assert.InRange(All<LavaSettle>().Length, 30, 70);

        // At 15 s the first segment turns to the solid material.
        Assert.Equal(0.75f, glows[0]);
        Assert.Contains(glows, e => e > 0.01f && e < 0.6f);
        Assert.Equal(0.75f, LavaSettle.gen.GetFloat("emis"));
        RunUntil(() => first.GetComponent<Renderer>().sharedMaterial == LavaSettle.solid, 300);
        Assert.Equal(0, LavaSettle.solid.GetFloat("emis"));

        // The avalanche: dust and rumble first, then six rocks that fall, rest and go.
        var avalanche = Device.Find("Avalanche").GetComponent<AvalancheSpawn>();
        var dust = avalanche.GetComponent<ParticleSystem>();
        RunUntil(() => dust.isPlaying, 300);
        Assert.True(avalanche.source.isPlaying);
        Assert.Empty(All<BoxObstacle>());
        var rocks = new HashSet<BoxObstacle>();
        bool fell = false;
        RunUntil(() =>
        {
            foreach (BoxObstacle r in All<BoxObstacle>())
            {
                rocks.Add(r);
                fell |= r.rig.velocity.y < -5;
            }
            return rocks.Count == 6 && All<BoxObstacle>().All(r => r.rig.velocity.magnitude == 0);
        }, 300);
        Assert.True(fell);
        // They come to rest on the ground or on one another, far below the chute.
        Assert.All(rocks, r => Assert.True(r.transform.position.y - Ground(r.transform.position) < 10));
        Assert.All(rocks, r => Assert.InRange(r.GridRange, 1, 3));
        RunUntil(() => rocks.All(r => !r), 300);

        // The burned cells clear when their segments expire; the dust dies down.
        RunUntil(() => All<KillUnitCollision>().Length == 0, 300);
        Assert.All(UnitGrid.TheGrid, g => Assert.Equal(0, g.DamageZone));
        RunUntil(() => dust.isStopped, 600);
    }

    [Fact]
    public void UnitsInTheLavaOrUnderTheRocksDieAndThePortalCarriesOneAcross()
    {
        // One company at the foot of the volcano, one under the avalanche, one on the west portal.
        Menu((1, 0, 10), (1, 1, 10), (1, 0, 10));
        Device.Execute("set MapSel 2");
        Place(1, 150, 214);
        Place(2, 150, 97);
        Place(3, 120, 180);
        CompanyAI[] companies = StartAndSpawn();
        CompanyAI lava = companies.Single(c => c.transform.position.z > 200);
        CompanyAI crushed = companies.Single(c => c.Team == 1);
        var west = Device.Find("PortalWest").GetComponent<Portal>();
        var east = Device.Find("PortalEast").GetComponent<Portal>();

        // A soldier near the west portal comes out at the east one and is not sent back.
        RunUntil(() => east.UnitsTransported.Count > 0, 60);
        SpriteManager.Soldier moved = east.UnitsTransported[0];
        Vector2 exit = UnitGrid.TheGrid[east.GridPoint].Position;
        Assert.True(Vector2.Distance(exit, new Vector2(moved.Trans.Position.x, moved.Trans.Position.z)) < 1.5f);
        Assert.Empty(west.UnitsTransported);

        List<SpriteManager.Soldier> burned = lava.Units.ToList(), hit = crushed.Units.ToList();
        Engine.Run(800);
        Assert.True(Vector3.Distance(east.transform.position, moved.Trans.Position) < 5);
        Assert.Empty(west.UnitsTransported);

        // The lava's zone marks its victims to die; the rocks take 5000 off who stands next to them.
        Assert.Contains(burned, s => s.Trans.DeathOnLand && s.HP <= 0);
        Assert.All(burned.Where(s => s.HP <= 0), s => Assert.True(s.Trans.DeathOnLand));
        Assert.Contains(hit, s => s.HP <= -4900);
        Assert.All(hit.Where(s => s.HP <= 0), s => Assert.True(s.HP <= -4900));
    }

    [Fact]
    public void ARockCrushesWhoStandsWithinItsRangeEvenWhenAnotherRockLandsTheSameFrame()
    {
        Menu((1, 0, 10), (1, 1, 10));
        Device.Execute("set MapSel 2");
        CompanyAI company = StartAndSpawn()[0];
        GameObject rock = Device.Find("Avalanche").GetComponent<AvalancheSpawn>().Rock;
        SpriteManager.Soldier[] byX = company.Units.OrderBy(u => u.Trans.Position.x).ToArray();
        SpriteManager.Soldier west = byX[0], east = byX[byX.Length - 1];

        // Two half-size rocks of range 1, as the avalanche drops them, land beside the eastmost
        // soldier in the same frame, the first still high in the air.
        Vector3 beside = east.Trans.Position + new Vector3(2, 0, 0);
        beside.y = Ground(beside);
        foreach (float height in new[] { 10f, 0.75f })
        {
            GameObject small = Object.Instantiate(rock, beside + Vector3.up * height, Quaternion.identity);
            small.transform.localScale *= 0.5f;
            small.GetComponent<BoxObstacle>().GridRange = 1;
        }
        Engine.Run(1);
        Assert.True(east.HP <= -4900);

        // A whole rock of range 3, resting four cells west of the westmost soldier, reaches it.
        Vector3 far = west.Trans.Position - new Vector3(4, 0, 0);
        far.y = Ground(far) + 1.5f;
        Object.Instantiate(rock, far, Quaternion.identity);
        Engine.Run(1);
        Assert.True(west.HP <= -4900);
    }
}
