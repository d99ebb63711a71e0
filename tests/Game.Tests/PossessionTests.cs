using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Aim at a soldier, possess it, move, fight, rally and order followers, release.
public class PossessionTests : GameTest
{
    static PlayerControl Player => Device.Find("PlayerControl").GetComponent<PlayerControl>();
    static string Shown(string name) => Device.Find(name).GetComponent<Text>().text;

    // Starts a battle of two swordsman companies and aims the camera, low (the free camera keeps
    // 1 above the ground) and a little down, at
    // a soldier of the first one; returns that company.
    static CompanyAI[] StartAndAim(int amount1, int amount2, out SpriteManager.Soldier aimed)
    {
        Menu((1, 0, amount1), (1, 1, amount2));
        CompanyAI[] companies = StartAndSpawn();
        // K starts the battle; another key ends the opening cinematic camera.
        Device.Execute("key K");
        Engine.Run(3);
        Device.Execute("key Space");
        Engine.Run(3);
        aimed = companies[0].Units[companies[0].FrontRow - 1];
        Aim(aimed, Vector3.right);
        return companies;
    }

    static void Aim(SpriteManager.Soldier target, Vector3 from)
    {
        Transform cam = Camera.main.transform;
        cam.position = target.Trans.Position + from * 6 + Vector3.up * 1.2f;
        cam.LookAt(new Vector3(target.Trans.Position.x, 0.5f, target.Trans.Position.z));
        Engine.Run(2);
    }

    [Fact]
    public void APossessedSoldierMovesRalliesCommandsFollowersAndIsReleased()
    {
        StartAndAim(20, 12, out SpriteManager.Soldier aimed);
        PlayerControl player = Player;
        // The aim picks a soldier of that company along the ray.
        Assert.Same(aimed.MyMaster, player.SelectedDude.HitDude.Sold.MyMaster);
        Assert.True(Printed("[PossessMessage] Possess: Right Click"));

        Device.Execute("key Mouse1");
        Engine.Run(3);
        CharacterRenderer.CharacterTransform dude = PlayerControl.Dude;
        Assert.True(PlayerControl.Posses);
        Assert.Same(aimed.MyMaster, dude.Sold.MyMaster);
        Assert.True(dude.Sold.InputMove && dude.IsPlayer);
        Assert.Same(player.UnitCam, player.Cam.parent);
        Assert.False(player.fly.enabled);
        Assert.Equal("Swordsman:  100 / 100", Shown("HPText"));
        Assert.True(Device.Find("PressV").activeSelf);

        Vector3 start = dude.Position;
        Device.Execute("hold W");
        Engine.Run(45);
        Device.Execute("release W");
        Engine.Run(2);
        Assert.True(Vector3.Distance(start, dude.Position) > 0.5f);

        Device.Execute("key V");
        Engine.Run(2);
        Assert.True(player.OrderOptions.gameObject.activeSelf);
        Device.Execute("key 1");
        Engine.Run(10);
        Assert.NotEmpty(PlayerControl.AiToCommand);
        Assert.All(PlayerControl.AiToCommand, f => Assert.Same(dude, f.Sold.Leader));
        Assert.Equal("Soldiers Rallied: " + PlayerControl.AiToCommand.Count, Shown("Rallied"));
        // The crowd answers a second after the order.
        Engine.Run(25);
        Assert.Same(player.CrowdResponse, player.CSound.clip);
        Assert.True(player.CSound.isPlaying);

        Device.Execute("key V");
        Engine.Run(2);
        Device.Execute("key 5");
        Engine.Run(2);
        var followers = PlayerControl.AiToCommand.ToList();
        Assert.All(followers, f => Assert.True(f.Sold.FollowLeader));

        Device.Execute("key Mouse1");
        Engine.Run(2);
        Assert.False(PlayerControl.Posses);
        Assert.Null(PlayerControl.Dude);
        Assert.Null(player.Cam.parent);
        Assert.True(player.fly.enabled && player.mousecam.enabled);
        Assert.False(player.HPUI.gameObject.activeSelf);
        Assert.False(dude.Sold.InputMove);
        Assert.Empty(PlayerControl.AiToCommand);
        Assert.All(followers, f => Assert.True(f.Sold.Leader == null && !f.Sold.FollowLeader));
    }

    [Fact]
    public void OrdersReachTheRalliedAndReleaseCancelsOnlyFollowing()
    {
        CompanyAI[] companies = StartAndAim(20, 12, out _);
        Device.Execute("key Mouse1");
        Engine.Run(3);
        CharacterRenderer.CharacterTransform dude = PlayerControl.Dude;
        void Order(string key, int frames = 2)
        {
            Device.Execute("key V");
            Engine.Run(2);
            Device.Execute("key " + key);
            Engine.Run(frames);
        }
        Order("1", 10);
        var rallied = PlayerControl.AiToCommand.ToList();
        // Only team mates near the player join, never enemies.
        Assert.NotEmpty(rallied);
        Assert.All(rallied, f => Assert.Equal(dude.Sold.Team, f.Sold.Team));
        Assert.Contains(companies[0].Units, u => u.Trans != dude && !rallied.Contains(u.Trans));

        Order("4");
        Assert.True(PlayerControl.HoldGround);
        Assert.All(rallied, f => Assert.True(f.Sold.FollowLeader && !f.Sold.GuardLocation));
        // Attack with no enemy aimed at only lifts the hold.
        Order("2");
        Assert.False(PlayerControl.HoldGround);
        Assert.All(rallied, f => Assert.True(f.Sold.FollowLeader && !f.Sold.ForceAttack));
        Order("6");
        Assert.Empty(PlayerControl.AiToCommand);
        Assert.All(rallied, f => Assert.True(f.Sold.Leader == null && !f.Sold.FollowLeader));

        Order("1", 10);
        var guards = PlayerControl.AiToCommand.ToList();
        Order("3");
        Assert.All(guards, f => Assert.True(f.Sold.GuardLocation && !f.Sold.FollowLeader));
        Assert.All(guards, f => Assert.Equal(PlayerControl.PlayerLook, f.Sold.GoalLocation));
        // Releasing empties the list but leaves the guards at their post.
        Device.Execute("key Mouse1");
        Engine.Run(2);
        Assert.Empty(PlayerControl.AiToCommand);
        Assert.All(guards, f => Assert.True(f.Sold.GuardLocation && f.Sold.Leader == dude));
    }

    [Fact]
    public void BlockAttackAndPossessKeysFollowTheirRules()
    {
        StartAndAim(20, 12, out SpriteManager.Soldier aimed);
        // Aimed at nothing, the possess key does nothing.
        Camera.main.transform.position += Vector3.up * 40;
        Engine.Run(12);
        Assert.Null(Player.SelectedDude.HitDude);
        Device.Execute("key Mouse1");
        Engine.Run(2);
        Assert.False(PlayerControl.Posses);

        Aim(aimed, Vector3.right);
        Device.Execute("key Mouse1");
        Engine.Run(3);
        SpriteManager.Soldier sold = PlayerControl.Dude.Sold;
        // A block lasts 0.4 s; another can start only a second after the first.
        Device.Execute("key E");
        Engine.Run(2);
        Assert.True(sold.PlayerBlock);
        Engine.Run(12);
        Assert.False(sold.PlayerBlock);
        Device.Execute("key E");
        Engine.Run(2);
        Assert.False(sold.PlayerBlock);
        Engine.Run(15);
        Device.Execute("key E");
        Engine.Run(2);
        Assert.True(sold.PlayerBlock);

        // The attack key swings while it is held, standing still.
        Device.Execute("hold Mouse0");
        Engine.Run(3);
        Assert.True(PlayerControl.PlayerAttack);
        Device.Execute("release Mouse0");
        Engine.Run(2);
        Assert.False(PlayerControl.PlayerAttack);
    }

    [Fact]
    public void ThePossessKeyTakesTheSoldierStillHeldAsTheAimLeavesIt()
    {
        StartAndAim(20, 12, out SpriteManager.Soldier aimed);
        // The aim leaves the soldier; the key comes up in the frame the quarter second of grace
        // runs out.
        Camera.main.transform.position += Vector3.up * 40;
        Engine.Run(6);
        Device.Execute("key Mouse1");
        Engine.Run(3);
        Assert.True(PlayerControl.Posses);
        Assert.Same(aimed.MyMaster, PlayerControl.Dude.Sold.MyMaster);
        Assert.Same(Player.UnitCam, Player.Cam.parent);
    }

    [Fact]
    public void AttackWhenStartingToWalkSwingsAtNothingAndTheCompanyStillCounts()
    {
        CompanyAI[] companies = StartAndAim(20, 12, out _);
        Device.Execute("key Mouse1");
        Engine.Run(3);
        // A step drops the target; the attack key, held with it, swings at nothing while every
        // soldier of the company is still counted.
        Device.Execute("hold W");
        Device.Execute("hold Mouse0");
        for (int frame = 0; frame < 20; frame++)
        {
            Engine.Run(1);
            Assert.Equal(companies[0].Units.Count, companies[0].UnitsLeft);
        }
        Assert.True(PlayerControl.PlayerAttack);
    }

    [Fact]
    public void APossessedSoldierThatFallsCountsAsThePlayersDeath()
    {
        // The player's side is outnumbered two to one and its soldier stands in the fight.
        CompanyAI[] companies = StartAndAim(6, 12, out SpriteManager.Soldier aimed);
        Device.Execute("key Mouse1");
        Engine.Run(3);
        SpriteManager.Soldier sold = PlayerControl.Dude.Sold;
        RunUntil(() => sold.HP <= 0, 2500);
        Engine.Run(3);
        Assert.Equal("Swordsman:  0 / 100", Shown("HPText"));
        Assert.Equal("Player Deaths: 1", Shown("DeathsText"));
        Assert.True(Printed("[DeathInd] You Died"));
        Assert.Equal(0, PlayerControl.PlayerDeath);
    }
}
