// The battle map "VolcanoPass": DesertCity's battle map with its hazards. A volcano slope in
// the north pours lava that flows down and burns the ground it covers; a cliff in the south drops
// avalanches of rocks; a portal pair links the west and the east of the field.
using System.Collections.Generic;
using UnityEngine;
using StandIn;

public static partial class Scenes
{
    public const string VolcanoPass = "VolcanoPass";
    // The glowing lava is one material asset for the whole game, as a project asset would be:
    // LavaSettle keeps it in a static.
    static Material lavaGlow;

    static partial void RegisterHazardMap() => Engine.RegisterScene(VolcanoPass, BuildVolcanoPass);

    static partial void AddHazardMap(List<MapData> maps) => maps.Add(MapEntry("Volcano Pass", VolcanoPass));

    static void BuildVolcanoPass()
    {
        BuildBattleMap();

        // The volcano: a slope rising north from z 220 to a crater 14 high at z 258.
        GameObject slope = Box("VolcanoSlope", new Vector3(GridSize / 2f, 0, 235), new Vector3(40, 10, 60));
        slope.transform.rotation = Quaternion.Euler(-20, 0, 0);
        slope.layer = GroundLayer;
        var volcano = Object("Volcano", new Vector3(GridSize / 2f, 14, 258)).AddComponent<Volcano>();
        volcano.SpawnPoints = new[] { Object("Crater", volcano.transform.position, volcano.transform).transform };
        volcano.SpawnTime = 40;
        volcano.Lava = LavaFlowPrefab();

        // The cliff: 30 high, its face at z 90; the avalanche falls down a chute in its face.
        Box("Cliff", new Vector3(GridSize / 2f, 15, 70), new Vector3(120, 30, 40)).layer = GroundLayer;
        var avalanche = Object("Avalanche", new Vector3(145, 34, 92)).AddComponent<AvalancheSpawn>();
        avalanche.RockOffset = new Vector3(10, 0, 6);
        avalanche.AvalancheInterval = 20;
        avalanche.RockAmount = 6;
        avalanche.Dust = avalanche.gameObject.AddComponent<ParticleSystem>();
        avalanche.source = avalanche.gameObject.AddComponent<AudioSource>();
        avalanche.source.clip = Assets.AudioClip("Rumble", 8);
        avalanche.Rock = RockPrefab();

        Portal west = Object("PortalWest", new Vector3(120, 0, 180)).AddComponent<Portal>();
        Portal east = Object("PortalEast", new Vector3(180, 0, 120)).AddComponent<Portal>();
        west.ConnectingPortal = east;
        east.ConnectingPortal = west;
    }

    // The head of a lava stream: it finds its way down and leaves segments behind.
    static GameObject LavaFlowPrefab()
    {
        if (lavaGlow == null)
        {
            // The asset glows as LavaSettle's first segment sets it.
            lavaGlow = Material("Lava");
            lavaGlow.SetFloat("emis", 0.75f);
        }
        GameObject head = Engine.Prefab("Lava");
        head.AddComponent<MeshRenderer>().sharedMaterial = lavaGlow;
        var flow = head.AddComponent<LavaFlow>();
        flow.GroundLayers = 1 << GroundLayer;
        flow.FlowMoveSpeed = 6;
        flow.GroundHeight = 0.3f;
        flow.TrailerLife = 40;
        flow.LavRef = Engine.Prefab("LavRef", head.transform).transform;

        // A segment glows, cools and burns the cells around it while it is hot.
        GameObject segment = Engine.Prefab("LavaSegment");
        segment.transform.localScale = new Vector3(1.5f, 0.3f, 0.3f);
        segment.AddComponent<MeshRenderer>().sharedMaterial = lavaGlow;
        segment.AddComponent<LavaSettle>();
        var burn = segment.AddComponent<KillUnitCollision>();
        burn.GridRange = 1;
        burn.ExpireTime = 15;
        flow.LavaBranch = segment;
        return head;
    }

    // A falling rock that crushes what stands next to it until it has come to rest.
    static GameObject RockPrefab()
    {
        GameObject rock = Engine.Prefab("Rock");
        rock.transform.localScale = new Vector3(3, 3, 3);
        rock.AddComponent<BoxCollider>();
        rock.AddComponent<MeshRenderer>().sharedMaterial = Material("Rock");
        var obstacle = rock.AddComponent<BoxObstacle>();
        obstacle.GridRange = 3;
        obstacle.Fill = true;
        obstacle.Kill = true;
        obstacle.rig = rock.AddComponent<Rigidbody>();
        return rock;
    }
}
