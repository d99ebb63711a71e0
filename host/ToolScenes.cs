// The small scenes of the tools and samples: blood decals, the mesh tools, the runtime mesh
// reducer's demo, map authoring in the editor and the terrain generators. Art is a blank
// placeholder: flat sheets of quads.
using System.IO;
using UnityEngine;
using Voxeland;
using StandIn;

public static partial class Scenes
{
    public const string BloodDemo = "BloodDemo", MeshTools = "MeshTools", MeshOperatorDemo = "MeshOperatorDemo", MapAuthoring = "MapAuthoring", TerrainGenerators = "TerrainGenerators";

    static partial void RegisterToolScenes()
    {
        Engine.RegisterScene(BloodDemo, BuildBloodDemo);
        Engine.RegisterScene(MeshTools, BuildMeshTools);
        Engine.RegisterScene(MeshOperatorDemo, BuildMeshOperatorDemo);
        Engine.RegisterScene(MapAuthoring, BuildMapAuthoring);
        Engine.RegisterScene(LightBaking, BuildLightBaking);
        Engine.RegisterScene(TerrainGenerators, () => Object("Terrain", Vector3.zero).AddComponent<TerrainTool>());
        // The Resources folder's cat that the reducer's demo loads.
        GameObject cat = Engine.Prefab("catlast");
        cat.tag = "RuntimeMeshOperator";
        cat.AddComponent<MeshFilter>().sharedMesh = SheetMesh("Cat", 4);
        cat.AddComponent<MeshRenderer>().sharedMaterial = Material("Cat");
        Assets.Resource("Prefabs/catlast", cat);
    }

    // A flat square of cells x cells quads, one unit a side, with uv and normals: on the x-z plane
    // facing up, or upright facing -z like Unity's Quad.
    static Mesh SheetMesh(string name, int cells, bool upright = false)
    {
        int n = cells + 1, t = 0;
        var vertices = new Vector3[n * n];
        var uv = new Vector2[n * n];
        var normals = new Vector3[n * n];
        var triangles = new int[cells * cells * 6];
        for (int z = 0; z < n; z++)
            for (int x = 0; x < n; x++)
            {
                var along = new Vector2((float)x / cells, (float)z / cells);
                vertices[z * n + x] = upright ? new Vector3(along.x - 0.5f, along.y - 0.5f, 0) : new Vector3(along.x - 0.5f, 0, along.y - 0.5f);
                uv[z * n + x] = along;
                normals[z * n + x] = upright ? Vector3.back : Vector3.up;
                if (x == cells || z == cells) continue;
                int a = z * n + x;
                triangles[t++] = a; triangles[t++] = a + n; triangles[t++] = a + 1;
                triangles[t++] = a + 1; triangles[t++] = a + n; triangles[t++] = a + n + 1;
            }
        return new Mesh { name = name, vertices = vertices, uv = uv, normals = normals, triangles = triangles };
    }

    static GameObject MeshPiece(string name, Vector3 position, Mesh mesh, Material material, Transform parent = null)
    {
        GameObject go = Object(name, position, parent);
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        go.AddComponent<MeshRenderer>().sharedMaterial = material;
        return go;
    }

    // A blood burst switched on after ten frames bakes its frames far below; a decal
    // dropped above the ground settles on it.
    static void BuildBloodDemo()
    {
        MainCamera(new Vector3(0, 6, -12));
        Object("Ground", new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
        var blood = Material("Blood");
        GameObject drop = Engine.Prefab("BloodDrop");
        drop.transform.localScale = Vector3.one * 0.2f;
        drop.AddComponent<MeshFilter>().sharedMesh = SheetMesh("Drop", 1, true);
        drop.AddComponent<MeshRenderer>().sharedMaterial = blood;

        GameObject emitter = Object("Blood", Vector3.zero);
        emitter.tag = "blood";
        var burst = emitter.AddComponent<PartielRender>();
        burst.Particle = drop;
        burst.Amount = 12;
        burst.StartingForce = 3;
        burst.BakeParticles = true;
        burst.enabled = false;
        emitter.SetActive(false);
        var timer = Object("BurstTimer", Vector3.zero).AddComponent<EnableFrames>();
        timer.Part = emitter;
        timer.PartScript = burst;

        MeshPiece("Decal", new Vector3(2, 3, 1), SheetMesh("Splat", 1, true), blood).AddComponent<FloorDecal>().Lays = 1;
    }

    // Three pieces of two materials for Combine; a unit rebuilt into UnitMesh; a rig
    // of two skinned pieces; a sheet to reduce, one to cut triangles from, one to mirror.
    static void BuildMeshTools()
    {
        var red = Material("Red");
        var blue = Material("Blue");
        Transform parts = Object("Parts", Vector3.zero).transform;
        MeshPiece("PartA", new Vector3(-2, 0, 0), SheetMesh("Quad", 1), red, parts);
        MeshPiece("PartB", new Vector3(0, 0, 0), SheetMesh("Quad", 1), blue, parts);
        MeshPiece("PartC", new Vector3(2, 0, 0), SheetMesh("Quad", 1), red, parts);
        Object("Combiner", Vector3.zero).AddComponent<CombineMeshes>().Objects = new[] { parts.gameObject };

        Transform unit = Object("Unit", new Vector3(0, 0, 5)).transform;
        MeshPiece("Body", new Vector3(0, 1, 5), SheetMesh("Body", 2), red, unit);
        MeshPiece("Shield", new Vector3(0.5f, 1, 5), SheetMesh("Shield", 1), blue, unit);
        var combine = unit.gameObject.AddComponent<CombineUnitMeshes>();
        combine.Combined = MeshPiece("UnitMesh", new Vector3(0, 0, 5), null, red).transform;
        combine.CombineOnce = true;

        Transform rig = Object("Rig", new Vector3(0, 0, 10)).transform;
        rig.gameObject.AddComponent<SkinnedMeshCombiner>();
        Transform skeleton = Object("Skeleton", new Vector3(0, 0, 10), rig).transform;
        SkinnedPiece("Arm", new Vector3(-1, 1, 10), 1, Object("ArmBone", new Vector3(-1, 1, 10), skeleton).transform, rig);
        SkinnedPiece("Leg", new Vector3(1, 0, 10), 2, Object("LegBone", new Vector3(1, 0, 10), skeleton).transform, rig);

        Mesh sheet = SheetMesh("Sheet", 10);
        MeshPiece("Reduced", new Vector3(0, 0, 15), sheet, red).AddComponent<PolyReduce>().TotalVerts = sheet.vertexCount;
        MeshPiece("Lod", new Vector3(0, 0, 20), SheetMesh("Sheet", 2), red).AddComponent<LodGen>();
        MeshPiece("Mirror", new Vector3(0, 0, 25), SheetMesh("Sheet", 1), red).AddComponent<Flipnorm>();
    }

    // A skinned sheet bound whole to one bone, with a blank 64 x 64 texture of its own.
    static void SkinnedPiece(string name, Vector3 position, int cells, Transform bone, Transform parent)
    {
        Mesh mesh = SheetMesh(name, cells);
        var weights = new BoneWeight[mesh.vertexCount];
        for (int i = 0; i < weights.Length; i++) weights[i].weight0 = 1;
        mesh.boneWeights = weights;
        var smr = Object(name, position, parent).AddComponent<SkinnedMeshRenderer>();
        smr.sharedMesh = mesh;
        smr.bones = new[] { bone };
        smr.sharedMaterial = Material(name);
        smr.sharedMaterial.mainTexture = new Texture2D(64, 64) { name = name };
    }

    // The runtime reducer's demo: its button reduces the cat tagged "RuntimeMeshOperator".
    static void BuildMeshOperatorDemo()
    {
        GameObject reducer = Object("MeshReducer", Vector3.zero);
        reducer.AddComponent<RuntimeMeshOperatorInitializer>();
        reducer.AddComponent<RuntimeMeshOperatorController>().processObjectsByTag = true;
        Object("Demo", Vector3.zero).AddComponent<RuntimeMeshOperatorDemoAging>();
    }

    // A map scene open in the editor (not playing): a 100-cell grid, the map camera with its
    // render texture, and the map's prefab. The project's maps folder is there, as in the editor.
    static void BuildMapAuthoring()
    {
        Engine.EditMode = true;
        Directory.CreateDirectory(Application.dataPath + "/MapsUEBS");
        var grid = Object("Grid", Vector3.zero).AddComponent<UnitGrid>();
        grid.GridSize = 100;
        Camera camera = Object("MapCamera", Vector3.zero).AddComponent<Camera>();
        camera.targetTexture = new RenderTexture(64, 64, 24);
        var map = Object("Map", Vector3.zero).AddComponent<MapData>();
        map.MapName = "DesertCity";
        map.MapGrid = grid;
        map.CameraMap = camera;
        map.MapDataPrefab = Engine.Prefab("DesertCityMap").AddComponent<MapData>();
    }
}

// The voxel terrain tool's part, which is not here: the generators as its inspector holds
// them, run in order on a height map that each writes into the voxel data with its block type.
public class TerrainTool : MonoBehaviour
{
    const int Size = 128;

    public LevelGenerator level = new LevelGenerator();
    public TextureGenerator texture = new TextureGenerator();
    public NoiseGenerator noise = new NoiseGenerator();
    public GlenGenerator glen = new GlenGenerator();

    // The device's inspect reaches no field of a field: the two settings the example changes.
    public float NoiseAmount { get => noise.amount; set => noise.amount = value; }
    public float GlenDepth { get => glen.depth; set => glen.depth = value; }

    public void Generate()
    {
        var heights = new Matrix2<float>(Size, Size);
        var data = new Data();
        if (level.active) { level.Generate(heights); level.ToData(data, heights); }
        if (texture.active) { texture.Generate(heights); texture.ToData(data, heights); }
        if (noise.active) { noise.Generate(heights); noise.ToData(data, heights); }
        if (glen.active)
        {
            // The glens' places are drawn from the generator's seed, so a run repeats.
            Random.InitState(glen.seed);
            glen.Generate(heights, out Matrix2<float> bedrock, out Matrix2<float> additional);
            glen.ToData(data, bedrock, additional);
        }

        // Cell i is column (i % Size, i / Size).
        int Height(int i) => data.GetHeight(i % Size, i / Size);
        string At(int i) => Height(i) + " at (" + i % Size + ", " + i / Size + ")";
        int low = 0, high = 0;
        for (int i = 1; i < Size * Size; i++)
        {
            if (Height(i) < Height(low)) low = i;
            if (Height(i) > Height(high)) high = i;
        }
        var row = new string[Size / 8];
        for (int i = 0; i < row.Length; i++) row[i] = data.GetHeight(i * 8, Size / 2).ToString();
        Debug.Log("Terrain " + Size + " x " + Size + ": lowest column " + At(low) + ", highest " + At(high));
        Debug.Log("Heights along z = " + Size / 2 + ", every 8th x: " + string.Join(" ", row));
    }
}
