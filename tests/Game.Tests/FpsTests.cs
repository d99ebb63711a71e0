using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;
using Xunit;

// The FPS map from the menu: the player starts in a soldier with guns, shoots, reloads,
// switches and aims, picks up ammo and walks to an air drop.
public class FpsTests : GameTest
{
    public FpsTests()
    {
        InvasionGame.CurrentRound = 0;
        InvasionGame.killsoldiers = false;
        AirDropp.Landed = false;
    }

    static CompanyAI Squad => Device.Find("PlayerSquad").GetComponent<CompanyAI>();
    static FPSWeapon Gun(AnimateGun view, int id) => view.Weapons[id].GetComponent<FPSWeapon>();

    // Starts a battle on the FPS map and waits until the player holds a soldier and a gun.
    static AnimateGun StartFps(System.Action beforeK = null)
    {
        Menu((1, 0, 6), (1, 1, 6));
        Device.Execute("set MapSel 1");
        StartAndSpawn();
        Assert.Equal(Scenes.Invasion, Engine.ActiveScene);
        // The opening cinematic ends in FPS mode, and the free camera eases back to its own view
        // up the map (+Z), where the player starts looking.
        Engine.Run(60);
        beforeK?.Invoke();
        Device.Execute("key K");
        Engine.Run(15);
        return GameObject.FindGameObjectWithTag("gunanim").GetComponent<AnimateGun>();
    }

    static void Shoot(int presses)
    {
        for (int i = 0; i < presses; i++)
        {
            Device.Execute("key Mouse0");
            Engine.Run(8);
        }
    }

    [Fact]
    public void ThePlayerStartsInASoldierShootsAndCollectsAmmoAndTheAirDrop()
    {
        AnimateGun view = StartFps();
        Assert.True(FPSActivation.FpsModeActive);
        // The crate falls and lands.
        var drop = Device.Find("AirDrop").GetComponent<AirDropp>();
        RunUntil(() => AirDropp.Landed, 300);
        Assert.Equal(0, AirDropp.LandLocation.y, 3);
        Assert.False(drop.Para.activeSelf);

        Assert.True(PlayerControl.Posses);
        Assert.Same(Squad.Units[0].Trans, PlayerControl.Dude);
        Assert.True(PlayerControl.Dude.IsFps);
        Assert.True(view.gameObject.activeInHierarchy);
        FPSWeapon pistol = Gun(view, 0), rifle = Gun(view, 1);
        Shoot(3);
        Assert.Equal(9, pistol.CurrentClipAmmo);
        Assert.True(Printed("[GUI] Ammo: 9/24"));

        Device.Execute("key 2");
        Engine.Run(30);
        Assert.Equal(1, view.CurrentWeap);
        Assert.True(rifle.gameObject.activeSelf && !pistol.gameObject.activeSelf);
        // The rifle fires at the invaders coming at the squad until one falls.
        Device.Execute("hold Mouse0");
        RunUntil(() => PlayerControl.totalPlayerKills > 0, 900);
        Device.Execute("release Mouse0");
        Engine.Run(2);
        Assert.True(Printed("[KillInd] You Killed: Invader"));
        Assert.Equal("Player Kills: 1", Device.Find("KillsText").GetComponent<Text>().text);

        // Walking back, the ammo box fills one gun's reserve, then the crate is reached.
        GameObject box = Device.Find("AmmoBox");
        Device.Execute("hold S");
        RunUntil(() => !box, 300);
        Assert.True(pistol.CurrentTotalAmmo == pistol.MaxAmmo || rifle.CurrentTotalAmmo == rifle.MaxAmmo);
        int pistolAmmo = pistol.CurrentTotalAmmo, rifleAmmo = rifle.CurrentTotalAmmo;
        PlayerControl.Dude.Sold.HP = 40;
        RunUntil(() => drop.AmmoPicked, 300);
        Device.Execute("release S");
        Engine.Run(2);
        Assert.Equal(100, PlayerControl.Dude.Sold.HP);
        Assert.Equal(pistolAmmo < pistol.MaxAmmo ? pistolAmmo + pistol.AmmoAdd : pistolAmmo, pistol.CurrentTotalAmmo);
        Assert.Equal(rifleAmmo < rifle.MaxAmmo ? rifleAmmo + rifle.AmmoAdd : rifleAmmo, rifle.CurrentTotalAmmo);
        Assert.Equal(new[] { 0, 1, 2 }, view.ActiveWeapons);
        Assert.Equal(2, view.CurrentWeap);
        // The wheel goes on from the new gun's slot.
        Device.Execute("axis Mouse ScrollWheel -1");
        Engine.Run(2);
        Assert.Equal((1, 1), (view.CurrentWheel, view.CurrentWeap));
        Assert.True(drop.HpPickedUp && drop.GunPickedUp);
        Assert.All(drop.InsideContents, c => Assert.False(c.gameObject.activeSelf));
        Assert.True(drop.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void TheBattleStartsInTheSquadsFirstSoldierWhateverTheCameraAimsAt()
    {
        StartFps(() =>
        {
            CharacterRenderer.CharacterTransform other = Squad.Units[Squad.Units.Count - 1].Trans;
            Transform cam = Camera.main.transform;
            cam.position = other.Position + (other.Position - Squad.Units[0].Trans.Position).normalized * 4 + Vector3.up * 1.2f;
            cam.LookAt(new Vector3(other.Position.x, 0.5f, other.Position.z));
        });
        Assert.True(PlayerControl.Posses);
        Assert.Same(Squad.Units[0].Trans, PlayerControl.Dude);
    }

    [Fact]
    public void GunsFollowTheirAmmoFireAndAimRules()
    {
        AnimateGun view = StartFps();
        FPSWeapon pistol = Gun(view, 0), rifle = Gun(view, 1);
        // Semi-automatic: one shot per press, however long it is held.
        Device.Execute("hold Mouse0");
        Engine.Run(30);
        Device.Execute("release Mouse0");
        Engine.Run(2);
        Assert.Equal(11, pistol.CurrentClipAmmo);

        // A reload takes from the reserve what the clip lacks; a full clip does not reload.
        Shoot(3);
        Device.Execute("key R");
        Engine.Run(40);
        Assert.Equal((12, 20), (pistol.CurrentClipAmmo, pistol.CurrentTotalAmmo));
        Device.Execute("key R");
        Engine.Run(40);
        Assert.Equal((12, 20), (pistol.CurrentClipAmmo, pistol.CurrentTotalAmmo));
        // An emptied clip reloads by itself, with no more than the reserve holds; with nothing
        // left, the trigger fires nothing.
        Device.Execute("inspect Pistol CurrentClipAmmo 1");
        Device.Execute("inspect Pistol CurrentTotalAmmo 2");
        Shoot(1);
        Engine.Run(40);
        Assert.Equal((2, 0), (pistol.CurrentClipAmmo, pistol.CurrentTotalAmmo));
        Shoot(2);
        Assert.Equal(0, pistol.CurrentClipAmmo);
        Engine.Run(2);
        Shoot(2);
        Assert.Empty(Object.FindObjectsOfType<Projectile>());
        Assert.Equal((0, 0), (pistol.CurrentClipAmmo, pistol.CurrentTotalAmmo));
        Assert.False(view.Reload);

        // The wheel steps through the owned guns and wraps round.
        Device.Execute("axis Mouse ScrollWheel 1");
        Engine.Run(30);
        Assert.Equal((1, 1), (view.CurrentWheel, view.CurrentWeap));
        Device.Execute("axis Mouse ScrollWheel 1");
        Engine.Run(2);
        Assert.Equal(0, view.CurrentWeap);
        Device.Execute("axis Mouse ScrollWheel -1");
        Engine.Run(30);
        Assert.Equal(1, view.CurrentWeap);
        // Automatic: shots follow while held, one per FireRate at most.
        Device.Execute("hold Mouse0");
        Engine.Run(30);
        Device.Execute("release Mouse0");
        Engine.Run(2);
        Assert.InRange(30 - rifle.CurrentClipAmmo, 8, 11);

        // Aiming zooms to 60 / ZoomAmount, slows the mouse by the zoom and stops sprinting.
        var controller = Device.Find("UnitCam").GetComponent<FirstPersonController>();
        Assert.True(controller.EnableSprint);
        Device.Execute("key Mouse1");
        Engine.Run(20);
        Assert.True(view.Aiming);
        Assert.Equal(60 / view.ZoomAmount[1], Camera.main.fieldOfView, 3);
        Assert.Equal(2 / view.ZoomAmount[1], MouseLook.XSensitivity, 3);
        Assert.False(controller.EnableSprint);
        Device.Execute("key Mouse1");
        Engine.Run(20);
        Assert.Equal(60, Camera.main.fieldOfView, 3);
        Assert.Equal(2, MouseLook.XSensitivity, 3);
        Assert.True(controller.EnableSprint);
    }

    [Fact]
    public void AGunWithoutAnAnimatorFiresAndAnAimerAimsAtThePointerOverTheSky()
    {
        AnimateGun view = StartFps();
        FPSWeapon pistol = Gun(view, 0);
        pistol.GunAnimator = null;
        Shoot(1);
        Assert.Equal(11, pistol.CurrentClipAmmo);

        // With an aimer the shot goes where the pointer is, high above the horizon.
        pistol.Aimer = new GameObject("Aimer").AddComponent<RectTransform>();
        Device.Execute("mousepos 900 700");
        Engine.Run(2);
        var flying = Object.FindObjectsOfType<Projectile>();
        Device.Execute("key Mouse0");
        Engine.Run(2);
        Projectile bullet = Object.FindObjectsOfType<Projectile>().Except(flying).Single();
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Assert.InRange(Vector3.Dot(ray.direction, bullet.transform.forward), 0.9998f, 1.0001f);
    }

    [Fact]
    public void AHitAboveTheHeadLineDoublesTheBulletsDamage()
    {
        AnimateGun view = StartFps();
        FPSWeapon pistol = Gun(view, 0);
        int damage = pistol.Projectile.GetComponent<Projectile>().Damage;
        // Level shots from eye height, then, once one has hit a head, shots tilted down.
        bool head = false, body = false;
        for (int shot = 0; shot < 40 && !(head && body); shot++)
        {
            if (head) Device.Execute("mouse 0 -0.5");
            var flying = Object.FindObjectsOfType<Projectile>();
            Device.Execute("key Mouse0");
            Engine.Run(1);
            Projectile bullet = Object.FindObjectsOfType<Projectile>().Except(flying).SingleOrDefault();
            for (int f = 0; bullet && f < 30; f++)
            {
                Engine.Frame();
                MassProjectile.RayHit hit = bullet.SelectedDude;
                if (hit == null || hit.HitDude == null) continue;
                float above = hit.HitPoint.y - UnitGrid.TheGrid[hit.HitDude.GridPoint].GroundHeight;
                bool headshot = above > hit.HitDude.Sold.MyMaster.CharacterHeight / 1.15f;
                Assert.Equal(headshot ? 2 * damage : damage, PlayerControl.PlayerDamage);
                head |= headshot;
                body |= !headshot;
                break;
            }
            Engine.Run(pistol.CurrentClipAmmo == 0 ? 40 : 2);
        }
        Assert.True(head && body, "head " + head + ", body " + body);
    }

    [Fact]
    public void AnAirDropWithNoWeaponForTheRoundHidesItsGunAndExpiresOnTime()
    {
        InvasionGame.CurrentRound = -1;
        StartFps();
        var drop = Device.Find("AirDrop").GetComponent<AirDropp>();
        Assert.False(drop.InsideContents[1].gameObject.activeSelf);
        Device.Execute("inspect AirDrop ExpireTime 65");
        Engine.Run(2);
        Assert.True(Printed("[GUI] Air Drop Expires In: 1:04"));
        Device.Execute("inspect AirDrop ExpireTime 1");
        Engine.Run(35);
        Assert.False(drop);
        // The player was never far away, so the soldiers are spared.
        Assert.False(InvasionGame.killsoldiers);
        Assert.False(Printed("killing soldiers"));
    }
}
