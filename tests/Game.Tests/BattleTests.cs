/*
 * Drives whole battles through the main menu, the map handover and the battle scene. Each test
 * builds a battle menu from tuples, gives it input through Device commands, and advances frames
 * with Engine.Run or RunUntil. It then checks the armies, companies, grid cells and on-screen
 * texts that result. Several tests also change a company or prefab between spawning and the K key
 * that starts the fight, to force one behaviour.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A battle set up in the main menu, handed over to the map, spawned and fought.
public class BattleTests : GameTest
{
    /// <summary>
    /// The SlowTime component on the object tagged "battle" holds the per-team tallies (TeamName,
    /// UnitsLeft) that several tests read.
    /// </summary>
    static SlowTime Referee() => GameObject.FindGameObjectWithTag("battle").GetComponent<SlowTime>();

    [Fact]
    public void StartingFromTheMenuHandsTheArmiesToTheMap()
    {
        // The asserts below read each tuple as (category, team, amount): category 1 ends up as
        // unit 0, "Swordsman", and category 2 as unit 1, "Archer".
        BattleMenu menu = Menu((1, 0, 40), (2, 1, 30));
        var marker = Device.Find("Army2").GetComponent<DragArmy>();
        // One frame passes before MapCord is read, so before is the marker's position after
        // startup.
        Engine.Run(1);
        Vector2 before = marker.MapCord;
        // Drag the second army's marker across the map.
        Device.Execute("hold Mouse0");
        Engine.Run(2);
        Device.Execute("mousepos 640 360");
        Device.Execute("call Army2 OnDrag");
        Device.Execute("release Mouse0");
        Engine.Run(2);
        Device.Execute("call BattleMenu StartBattle");

        Assert.True(Printed("Starting battle.."));
        Assert.Equal(2, menu.bl.Count);
        TheBattleMaker.Army infantry = menu.bl[0], archers = menu.bl[1];
        Assert.Equal((0, 40, 0, "Swordsman"), (infantry.Unit, infantry.Amount, infantry.Team, infantry.ArmyName));
        Assert.Equal((1, 30, 1, "Archer"), (archers.Unit, archers.Amount, archers.Team, archers.ArmyName));
        Assert.NotEqual(before, marker.MapCord);
        // The marker's 2D map coordinate goes onto the ground plane, x staying x and y becoming z,
        // scaled by MapWidth around CenterPos: a MapCord of (0.1, -0.2) with MapWidth 500 lands 50
        // along x and -100 along z from the center.
        Assert.Equal(menu.MapDat.CenterPos + new Vector3(marker.MapCord.x, 0, marker.MapCord.y) * menu.MapDat.MapWidth, archers.Position);
        Assert.Equal(marker.Facing, archers.Rotation.y);
        Assert.Equal(1.5f, infantry.FrontRat);
        Assert.True(DayNightCycle.SetTime);
        Assert.True(WeatherGenerator.GenerateRandom);

        // Waits for the DesertCity scene within a limit of 20, then one more frame before the
        // single TheBattleMaker is looked up.
        RunUntil(() => Engine.ActiveScene == Scenes.DesertCity, 20);
        Engine.Run(1);
        var maker = Object.FindObjectsOfType<TheBattleMaker>().Single();
        // The maker holds the menu's own list instance, and the menu object counts as destroyed
        // through UnityEngine.Object's bool conversion.
        Assert.Same(menu.bl, maker.Armies);
        Assert.False(menu);
    }

    [Fact]
    public void TheArmiesSpawnAsCompaniesWithTheirSoldiersRegistered()
    {
        Menu((1, 0, 40), (2, 1, 30));
        CompanyAI[] companies = StartAndSpawn();

        Assert.Equal(2, companies.Length);
        // Ranges, not exact counts: a company of 40 may spawn anywhere from 30 to 40 soldiers.
        Assert.InRange(companies[0].Units.Count, 30, 40);
        Assert.InRange(companies[1].Units.Count, 20, 30);
        // Every soldier of both companies appears in the global ThreadedMovement.Units registry,
        // and nothing else does.
        Assert.Equal(companies.Sum(c => c.Units.Count), ThreadedMovement.Units.Count);
        // sqrt(40) is about 6.32, and times 1.5 that is 9.49, truncated to 9, the same front row
        // the game prints.
        Assert.Equal((int)(Mathf.Sqrt(40) * 1.5f), companies[0].FrontRow);
        Assert.True(Printed("Map Front Row is 9"));
        // Team names count from 1 while the Team values are 0 and 1.
        Assert.Equal(new[] { "Team: 1 (Swordsmans)", "Team: 2 (Archers)" }, Referee().Teams.Select(t => t.TeamName));
        Assert.Equal("Press K To Start Battle", Device.Find("PressK").GetComponent<Text>().text);
        Assert.All(CharacterRenderer.AllCharacters, c => Assert.True(c.IsComplete));
    }

    [Fact]
    public void ASmallBattleEndsWithOneTeamVictorious()
    {
        Menu((1, 0, 20), (2, 1, 20));
        CompanyAI[] companies = StartAndSpawn();
        Device.Execute("key K");
        Engine.Run(2);
        Assert.True(InGameMenu.BattleStarted);

        RunUntil(() => CompanyAI.BattleOver, 3000);
        // Exactly one company, and one team, end with survivors.
        Assert.Single(companies, c => c.UnitsLeft > 0);
        string winner = Referee().Teams.Single(t => t.UnitsLeft > 0).TeamName;
        Assert.Equal(winner + " Is Victorious!", Device.Find("Victorious").GetComponent<Text>().text);
        Assert.True(Printed("Is Victorious!"));
    }

    [Fact]
    public void ABattleNeedsTwoCompetingTeams()
    {
        BattleMenu menu = Menu((1, 0, 40));
        // Only one team is set up, so StartBattle refuses and shows the warning.
        menu.StartBattle();
        Engine.Run(2);
        Assert.Equal("Battle Requires At Least 2 Competing Teams.", menu.NotEnough.text);
        Assert.True(menu.NotEnough.gameObject.activeSelf);

        // Slot 2 is filled with team 0, the same team as slot 1, so there is still only one
        // competing team: the scene stays MainMenu and no armies are handed over.
        Device.Execute("set Category2 2");
        Device.Execute("set Team2 0");
        Device.Execute("set Amount2 40");
        menu.StartBattle();
        Engine.Run(10);
        Assert.Equal(Scenes.MainMenu, Engine.ActiveScene);
        Assert.Empty(menu.bl);
        // The warning hides itself again within the next 110 frames.
        Engine.Run(110);
        Assert.False(menu.NotEnough.gameObject.activeSelf);
    }

    [Fact]
    public void SaveLastIsRestoredByTheNextMenuAndClearAllResetsTheSlots()
    {
        Menu((2, 1, 55), (1, 0, 35));
        // Control names carry slot numbers from 1: Rank1 is PlayerBattle[0] and Orders2 is
        // PlayerBattle[1], as the asserts below show.
        Device.Execute("set Rank1 2.5");
        Device.Execute("set Orders2 1");
        Device.Execute("set TimeD 14");
        Device.Execute("call BattleMenu SaveLast");

        // The game starts again: a new menu restores the last setup.
        Engine.Reset();
        Scenes.Register();
        BattleMenu menu = Menu();
        BattleMenu.UnitUI first = menu.PlayerBattle[0], second = menu.PlayerBattle[1];
        Assert.Equal((2, 1, "55", "2.5"), (first.category.value, first.team.value, first.amount.text, first.rank.text));
        Assert.Equal((1, 0, "35", 1), (second.category.value, second.team.value, second.amount.text, second.Orders.value));
        Assert.Equal(14, menu.TimeD.value);

        Device.Execute("call BattleMenu ClearAll");
        // ClearAll gives every slot category 0, Orders 0 and rank "1.5", and sets the teams of the
        // four slots to 1, 0, 0, 1.
        Assert.All(menu.PlayerBattle, slot => Assert.Equal((0, 0, "1.5"), (slot.category.value, slot.Orders.value, slot.rank.text)));
        Assert.Equal(new[] { 1, 0, 0, 1 }, menu.PlayerBattle.Select(s => s.team.value));
    }

    [Fact]
    public void MeleeHitsCostUnitDamageAndTheCompanyThatBlocksWins()
    {
        // Both armies are category 1, so both come from UnitLibrary[0]'s ArmyPrefab, and the
        // changes to that prefab reach both companies.
        BattleMenu menu = Menu((1, 0, 20), (1, 1, 20));
        // Swings five times slower than they play, so soldiers stand idle between swings: the
        // moment a block can happen.
        var prefab = menu.BattleLibrary.UnitLibrary[0].ArmyPrefab.GetComponent<CompanyAI>();
        prefab.BlockChance = 0;
        prefab.SlowestAttackAnim = 5;
        CompanyAI[] companies = StartAndSpawn();
        int[] spawned = companies.Select(c => c.Units.Count).ToArray();
        // Set after spawning and on the spawned company only, so the second company always blocks
        // and the first never does.
        companies[1].BlockChance = 1;
        Device.Execute("key K");
        // Once each company has a wounded but living soldier, every HP loss must be a whole number
        // of UnitDamage hits: with UnitHealth 100 and UnitDamage 20, HP 80 or 60 passes but 70
        // fails.
        RunUntil(() => companies.All(c => c.Units.Any(u => u.HP < c.UnitHealth && u.HP > 0)), 1500);
        foreach (CompanyAI c in companies)
            Assert.All(c.Units.Where(u => u.HP > 0), u => Assert.Equal(0, (c.UnitHealth - u.HP) % prefab.UnitDamage));

        RunUntil(() => CompanyAI.BattleOver, 2500);
        Assert.Equal(0, companies[0].UnitsLeft);
        // The blockers must keep more than half of their soldiers.
        Assert.True(companies[1].UnitsLeft > spawned[1] / 2, companies[1].UnitsLeft + " blockers left of " + spawned[1]);
        // Every soldier of the first company counts as a kill for the second.
        Assert.Equal(companies[1].EnemiesKilled, spawned[0]);
    }

    [Fact]
    public void ArchersHitThroughTheirProjectilesAndTheDeadPileUp()
    {
        BattleMenu menu = Menu((2, 0, 25), (1, 1, 25));
        // This sets the orders of the second slot, the target company.
        Device.Execute("set Orders2 1");
        CompanyAI[] companies = StartAndSpawn();
        CompanyAI archers = companies[0], target = companies[1];
        int spawned = target.Units.Count;
        // All projectiles are held by the one MassProjectile on the object tagged "Arrows".
        var arrows = GameObject.FindGameObjectWithTag("Arrows").GetComponent<MassProjectile>();
        Device.Execute("key K");
        RunUntil(() => arrows.AllProjectiles.Count > 0, 1000);
        RunUntil(() => archers.EnemiesKilled >= 2, 1500);
        // Within 60 more, the archers' kill count must equal how many soldiers have left the
        // target's Units list, so each dead soldier is removed from it and counted once.
        RunUntil(() => archers.EnemiesKilled == spawned - target.Units.Count, 60);
        Assert.All(target.Units.Where(u => u.HP > 0), u => Assert.Equal(0, (target.UnitHealth - u.HP) % archers.UnitDamage));
        Engine.Run(60);
        // Grid cells where bodies lie have a positive GroundBoost, and no pile may rise above
        // UnitGrid.RoofBody, with 0.001 allowed for float error.
        float[] piles = UnitGrid.TheGrid.Select(g => g.GroundBoost).Where(b => b > 0).ToArray();
        Assert.NotEmpty(piles);
        Assert.All(piles, b => Assert.True(b <= UnitGrid.RoofBody + 0.001f));
    }

    [Fact]
    public void ArrowsWithoutGravityFlyAtTheirTargets()
    {
        Menu((2, 0, 10), (1, 1, 10));
        Device.Execute("set Orders2 1");
        CompanyAI archers = StartAndSpawn()[0];
        var arrows = GameObject.FindGameObjectWithTag("Arrows").GetComponent<MassProjectile>();
        // With GravSpeed 0 the arrows must still reach and kill at least one soldier.
        arrows.GravSpeed = 0;
        Device.Execute("key K");
        RunUntil(() => arrows.AllProjectiles.Count > 0, 1000);
        RunUntil(() => archers.EnemiesKilled >= 1, 1500);
    }

    [Fact]
    public void MuzzleFireArchersThatRetreatMidShotAreStillCounted()
    {
        Menu((1, 0, 20), (2, 1, 20));
        // The second slot, category 2, holds the archers here.
        CompanyAI archers = StartAndSpawn()[1];
        archers.UseMuzzle = true;
        Device.Execute("key K");
        RunUntil(() => archers.Units.Any(u => u.Attacking), 1500);
        // Fear turns them round while their shots are still flashing.
        archers.Cowardice = 0;
        for (int frame = 0; frame < 30; frame++)
        {
            Engine.Run(1);
            // On each of 30 single frames the UnitsLeft tally must equal the list count while the
            // company turns to retreat.
            Assert.Equal(archers.Units.Count, archers.UnitsLeft);
        }
        Assert.True(archers.Retreat);
    }

    [Fact]
    public void SplashHitsWithoutHitSoundsLandAndTheCompanyIsStillCounted()
    {
        Menu((1, 0, 20), (1, 1, 20));
        CompanyAI splash = StartAndSpawn()[0];
        // Its blows reach all round the target, and it has no hit sounds to play.
        splash.SplashRange = 1.5f;
        splash.SplashDamage = splash.UnitDamage;
        // An empty array of hit sounds, not null.
        splash.SwordHits = new AudioClip[0];
        Device.Execute("key K");
        RunUntil(() =>
        {
            // Checked on every polled frame: the tally must never fall below the number of
            // soldiers still alive.
            Assert.True(splash.UnitsLeft >= splash.Units.Count(u => u.HP > 0));
            return splash.EnemiesKilled >= 5;
        }, 2500);
    }

    [Fact]
    public void SoldiersChargingAtABurningStripStepAsideToGroundThatDoesNotBurn()
    {
        Menu((1, 0, 3), (1, 1, 3));
        CompanyAI[] companies = StartAndSpawn();
        // A strip that burns, as lava leaves it, lies across the field in front of the first army.
        for (int x = 144; x <= 146; x++)
            for (int z = 150; z <= 210; z++)
                UnitGrid.TheGrid[UnitGrid.GetGridPosition(new Vector3(x, 0, z))].DamageZone = 1;
        Device.Execute("key K");
        SpriteManager.Soldier aside = null;
        // A soldier that steps aside keeps a grid index in AvoidCrowd, and the cell it points at
        // must not burn.
        RunUntil(() => (aside = companies[0].Units.FirstOrDefault(u => u.AvoidCrowd != 0)) != null, 900);
        Assert.Equal(0, UnitGrid.TheGrid[aside.AvoidCrowd].DamageZone);
    }
}
