// The first-person map "Invasion": the battle map, a squad placed in the scene whose first
// soldier the player takes over when the battle starts, the weapon view tagged "gunanim" with a
// semi-automatic pistol, an automatic rifle and a shotgun the air drop hands out, the player's
// rig on the soldier's camera pivot (first-person controller, sprint and key mapping, pickups),
// an ammo box and an air drop falling onto the field.
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;
using StandIn;

public static partial class Scenes
{
    public const string Invasion = "Invasion";

    /// <summary>
    /// Registers BuildInvasion under the same name that the map entry below points to, so the menu
    /// entry and the scene builder stay linked through the Invasion constant.
    /// </summary>
    static partial void RegisterFpsMap() => Engine.RegisterScene(Invasion, BuildInvasion);

    static partial void AddFpsMap(List<MapData> maps) => maps.Add(MapEntry("Invasion (first person)", Invasion));

    static void BuildInvasion()
    {
        MapParts map = BuildBattleMap();
        // A company finds its enemies when it starts, before the menu's armies are made, so the
        // squad faces invaders of its own scene.
        GameObject riflemen = Unit("Rifleman", false).ArmyPrefab;
        // The squad (team 0, five soldiers) stands at z 130, 20 units south of the eight invaders
        // on team 1 at z 150.
        map.Player.FpsAtStart = Company(riflemen, "PlayerSquad", new Vector3(150, 0, 130), 0, 5);
        Company(riflemen, "Invaders", new Vector3(150, 0, 150), 1, 8).DisplayedName = "Invader";

        Transform cam = map.Cam.transform;
        // The offset is added in world axes to the camera's position, so the view starts 0.2
        // right, 0.2 down and 0.4 ahead only while the camera faces +z; it then follows the camera
        // as its child.
        GameObject view = Object("WeaponView", cam.position + new Vector3(0.2f, -0.2f, 0.4f), cam);
        view.tag = "gunanim";
        Object("FPSActivation", Vector3.zero).AddComponent<FPSActivation>().FpsAnimator = view.transform;

        var animation = view.AddComponent<Animation>();
        var gun = view.AddComponent<AnimateGun>();
        // The four movement clips loop; Swap, Fire and SwingMelee get no wrap mode and are passed
        // as single plays.
        gun.Idle = Clip(animation, "Idle", 2, WrapMode.Loop);
        gun.Walk = Clip(animation, "Walk", 1, WrapMode.Loop);
        gun.Sprint = Clip(animation, "Sprint", 0.7f, WrapMode.Loop);
        gun.Sprint2 = Clip(animation, "Sprint2", 0.7f, WrapMode.Loop);
        gun.Swap = Clip(animation, "Swap", 1);
        gun.Fire = Clip(animation, "Fire", 0.2f);
        gun.SwingMelee = Clip(animation, "SwingMelee", 0.5f);
        gun.Cam = cam;
        gun.grounded = true;
        gun.FootSteps = Sounds("Step", 3);
        gun.FootAudio = Object("FootAudio", view.transform.position, view.transform).transform;
        gun.FootAudio.gameObject.AddComponent<AudioSource>();

        GameObject cross = Object("GunCross", Vector3.zero, map.Canvas);
        // The last argument becomes the damage of each bullet the gun fires: 20 for the pistol, 15
        // for the rifle and 10 for the shotgun.
        FPSWeapon pistol = Weapon("Pistol", view, cam, cross, 20);
        pistol.SemiAuto = pistol.HandGun = true;
        (pistol.ClipAmmo, pistol.MaxAmmo, pistol.CurrentTotalAmmo, pistol.FireRate, pistol.AmmoAdd) = (12, 48, 24, 0.2f, 12);
        FPSWeapon rifle = Weapon("Rifle", view, cam, cross, 15);
        (rifle.ClipAmmo, rifle.MaxAmmo, rifle.CurrentTotalAmmo, rifle.FireRate, rifle.ReloadTime, rifle.AmmoAdd) = (30, 120, 60, 0.1f, 1.5f, 30);
        FPSWeapon shotgun = Weapon("Shotgun", view, cam, cross, 10);
        shotgun.SemiAuto = shotgun.Shotgun = true;
        (shotgun.ShotGunPellets, shotgun.ShotGunDiv) = (6, 4);
        (shotgun.ClipAmmo, shotgun.MaxAmmo, shotgun.CurrentTotalAmmo, shotgun.FireRate, shotgun.ReloadTime, shotgun.AmmoAdd) = (6, 24, 12, 0.6f, 2, 6);
        // AimPos, FireRate and ZoomAmount below are read by the same index as this array, so
        // reordering the guns means reordering all four arrays.
        gun.Weapons = new[] { pistol.transform, rifle.transform, shotgun.transform };
        gun.AimPos = new[] { new Vector3(0, -0.1f, 0.3f), new Vector3(0, -0.12f, 0.25f), new Vector3(0, -0.12f, 0.3f) };
        // These repeat the guns' own fire rates (0.2, 0.1, 0.6) in Weapons order.
        gun.FireRate = new[] { 0.2f, 0.1f, 0.6f };
        gun.ZoomAmount = new[] { 1.5f, 2f, 1.2f };
        // Only the pistol (0) and the rifle (1) start usable; the shotgun at index 2 stays out
        // until something adds it.
        gun.ActiveWeapons = new List<int> { 0, 1 };

        // The player's rig rides on the possessed soldier's camera pivot.
        GameObject rig = map.Player.UnitCam.gameObject;
        rig.AddComponent<SprintDisable>().AnimateGun = view.transform;
        rig.GetComponent<SprintDisable>().EnableSprint = true;
        rig.AddComponent<FirstPersonController>();
        rig.AddComponent<ItemAdd>().Gunanim = view.transform;
        // A kinematic Rigidbody lets Unity send trigger events between this collider and the ammo
        // box's trigger without physics moving the rig.
        rig.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1.8f, 0.6f);
        rig.AddComponent<Rigidbody>().isKinematic = true;

        // The ammo box lies 12 units south of the squad; its trigger is 6 wide, 2 high and 2 deep.
        GameObject ammo = Object("AmmoBox", new Vector3(150, 0.5f, 118));
        var box = ammo.AddComponent<BoxCollider>();
        box.size = new Vector3(6, 2, 2);
        box.isTrigger = true;
        var pickup = ammo.AddComponent<ItemPickup>();
        pickup.Ammo = true;
        pickup.Life = 300;

        GameObject crate = Object("AirDrop", new Vector3(150, 60, 108));
        var drop = crate.AddComponent<AirDropp>();
        // The parachute (3 up) and the lid (0.5 up) are children of the crate, so they fall with
        // it.
        drop.Para = Object("Parachute", crate.transform.position + Vector3.up * 3, crate.transform);
        drop.Lid = Object("Lid", crate.transform.position + Vector3.up * 0.5f, crate.transform).transform;
        // The three contents are made at the crate's position as its children, in the order
        // health, gun, ammo.
        drop.InsideContents = System.Array.ConvertAll(new[] { "HealthPack", "GunPack", "AmmoPack" }, n => Object(n, crate.transform.position, crate.transform).transform);
        drop.GroundCollision = 1 << GroundLayer;
        drop.DistancePickUp = 3;
        // The x value 2 matches the shotgun's index in gun.Weapons.
        drop.AllWeaponUnlocks = new[] { new Vector2(2, 0) };
        drop.icon = new Texture2D(16, 16) { name = "AirDropIcon" };
        crate.AddComponent<AudioSource>().clip = Assets.AudioClip("CrateOpen", 1);
    }

    /// <summary>
    /// Instantiates the company prefab at the position with no rotation, then sets its name, team
    /// and soldier count, and gives every company a front row of 4.
    /// </summary>
    static CompanyAI Company(GameObject prefab, string name, Vector3 position, int team, int amount)
    {
        var company = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity).GetComponent<CompanyAI>();
        company.name = name;
        company.Team = team;
        company.Amount = amount;
        company.FrontRow = 4;
        company.enabled = true;
        return company;
    }

    // A gun of the weapon view: its muzzle flash, two sound sources, and the bullet it fires.
    static FPSWeapon Weapon(string name, GameObject view, Transform cam, GameObject cross, int damage)
    {
        // Each gun is a child of the weapon view at the view's position, and it gets the shared
        // crosshair and camera.
        GameObject go = Object(name, view.transform.position, view.transform);
        var weapon = go.AddComponent<FPSWeapon>();
        weapon.GunAnimator = view.transform;
        weapon.Cam = cam;
        weapon.CrossUI = cross;
        // The muzzle flash sits 0.5 along world +z from the gun and moves with it as its child.
        weapon.Flash = Object(name + "Flash", go.transform.position + Vector3.forward * 0.5f, go.transform).transform;
        weapon.audioS = go.AddComponent<AudioSource>();
        weapon.audioR = go.AddComponent<AudioSource>();
        weapon.GunSound = Assets.AudioClip(name + "Shot", 0.5f);
        weapon.ReloadSounds = Sounds(name + "Reload", 2);

        // Each gun gets its own bullet prefab named after it, so the damage and the hit effects
        // set here apply only to that gun's shots.
        GameObject bullet = Engine.Prefab(name + "Bullet");
        var shot = bullet.AddComponent<Projectile>();
        shot.Damage = damage;
        shot.DestroyTime = 1;
        shot.Layers = 1 << GroundLayer;
        shot.Blood = Effect(name + "Blood");
        shot.Impact = Effect(name + "Impact");
        weapon.Projectile = bullet;
        return weapon;
    }

    // A short-lived effect prefab.
    static GameObject Effect(string name)
    {
        // Blood and impact effects remove themselves 1 second after they appear.
        GameObject effect = Engine.Prefab(name);
        effect.AddComponent<DestroyTime>().DestroyIn = 1;
        return effect;
    }
}
