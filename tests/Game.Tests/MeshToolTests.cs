using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using static MeshCombiningTests;

// The mesh combiners, as the MeshTools scene holds them.
public class MeshCombiningTests : GameTest
{
    internal static Mesh MeshOf(string name) => Device.Find(name).GetComponent<MeshFilter>().sharedMesh;

    [Fact]
    public void CombineMergesThreePiecesIntoOneSubMeshPerMaterialInWorldSpace()
    {
        Engine.LoadScene(Scenes.MeshTools);
        var combiner = Device.Find("Combiner").GetComponent<CombineMeshes>();
        Material red = Device.Find("PartA").GetComponent<MeshRenderer>().sharedMaterial;
        combiner.Combine();
        Mesh mesh = MeshOf("Combiner");
        // Three pieces of 4 vertices each give 12.
        Assert.Equal(12, mesh.vertexCount);
        Assert.Equal(2, mesh.subMeshCount);
        Assert.Equal(new[] { "Red", "Blue" }, combiner.GetComponent<MeshRenderer>().sharedMaterials.Select(m => m.name));
        Assert.Same(red, combiner.GetComponent<MeshRenderer>().sharedMaterials[0]);
        // Red holds PartA and PartC (x -2.5..-1.5 and 1.5..2.5), Blue holds PartB.
        Vector3[] v = mesh.vertices;
        // Two quads of 2 triangles each, 4 triangles times 3 indices, give 12 indices.
        Assert.Equal(12, mesh.GetTriangles(0).Length);
        Assert.All(mesh.GetTriangles(0), i => Assert.True(Mathf.Abs(v[i].x) >= 1.5f));
        Assert.All(mesh.GetTriangles(1), i => Assert.True(Mathf.Abs(v[i].x) <= 0.5f));
        Assert.Contains(new Vector3(-2.5f, 0, -0.5f), v);
        Assert.Contains(new Vector3(2.5f, 0, 0.5f), v);
    }

    // The rules: a piece without a renderer, or with more materials than sub-meshes, is left out
    // with an error; a piece with two sub-meshes gives both to their materials.
    [Fact]
    public void PiecesThatDoNotMatchTheirRendererAreLeftOutAndSubMeshesFollowTheirMaterials()
    {
        Engine.LoadScene(Scenes.MeshTools);
        Transform parts = Device.Find("Parts").transform;
        Material red = Device.Find("PartA").GetComponent<MeshRenderer>().sharedMaterial;
        Material blue = Device.Find("PartB").GetComponent<MeshRenderer>().sharedMaterial;
        // PartC's mesh now has fewer sub-meshes than these two materials.
        Device.Find("PartC").GetComponent<MeshRenderer>().sharedMaterials = new[] { red, blue };
        var bare = new GameObject("Bare");
        bare.transform.SetParent(parts, false);
        bare.AddComponent<MeshFilter>().sharedMesh = MeshOf("PartA");
        var twoSided = new GameObject("TwoSided");
        twoSided.transform.SetParent(parts, false);
        // The copy keeps PartA's shared mesh unchanged, since the other pieces still use it.
        Mesh two = Object.Instantiate(MeshOf("PartA"));
        // One triangle in each sub-mesh.
        two.subMeshCount = 2;
        two.SetTriangles(new[] { 0, 2, 1 }, 0);
        two.SetTriangles(new[] { 1, 2, 3 }, 1);
        twoSided.AddComponent<MeshFilter>().sharedMesh = two;
        twoSided.AddComponent<MeshRenderer>().sharedMaterials = new[] { blue, red };

        var combiner = Device.Find("Combiner").GetComponent<CombineMeshes>();
        combiner.Combine();
        Assert.True(Printed("Error: MeshFilter does not have a coresponding MeshRenderer."));
        Assert.True(Printed("Error: Mismatch between material count and submesh count."));
        Mesh mesh = MeshOf("Combiner");
        Assert.Equal(2, mesh.subMeshCount);
        // TwoSided lists blue before red, but it adds no sub-mesh; the order stays red, blue.
        Assert.Equal(new[] { red, blue }, combiner.GetComponent<MeshRenderer>().sharedMaterials);
        // Bare and PartC are left out, so the vertices come from PartA, PartB and TwoSided.
        Assert.Equal(16, mesh.vertexCount);
        // Red holds PartA's 2 triangles and TwoSided's second sub-mesh; blue holds PartB's 2
        // triangles and TwoSided's first.
        Assert.Equal(3, mesh.GetTriangles(0).Length / 3);
        Assert.Equal(3, mesh.GetTriangles(1).Length / 3);
    }

    [Fact]
    public void AUnitIsHiddenAndRebuiltIntoItsCombinedMeshOnEachTick()
    {
        Engine.LoadScene(Scenes.MeshTools);
        GameObject body = Device.Find("Body"), shield = Device.Find("Shield");
        var unit = Device.Find("Unit").GetComponent<CombineUnitMeshes>();
        Engine.Frame();
        Assert.False(body.activeSelf || shield.activeSelf);
        Assert.False(unit.CombineOnce);
        Mesh mesh = MeshOf("UnitMesh");
        // Body's and Shield's vertices and triangles together.
        Assert.Equal(9 + 4, mesh.vertexCount);
        Assert.Equal(8 + 2, mesh.triangles.Length / 3);
        // In the space of UnitMesh, which stands at z 5.
        Assert.Contains(new Vector3(1, 1, 0.5f), mesh.vertices);

        shield.transform.position += Vector3.right;
        Engine.Frame();
        // Without CombineOnce, moving a piece rebuilds nothing and the mesh stays the same object.
        Assert.Same(mesh, MeshOf("UnitMesh"));
        unit.CombineOnce = true;
        Engine.Frame();
        // The shield's vertex has moved 1 along x with it.
        Assert.Contains(new Vector3(2, 1, 0.5f), MeshOf("UnitMesh").vertices);
        // The old mesh has been destroyed, so Unity's == compares it as null.
        Assert.True(mesh == null);
    }

    // Left unassigned, Combined is the unit itself: its own filter takes the merge and stays on.
    [Fact]
    public void AUnitWithoutCombinedMergesIntoItsOwnFilter()
    {
        Engine.LoadScene(Scenes.MeshTools);
        GameObject unit = Device.Find("Unit");
        MeshFilter own = unit.AddComponent<MeshFilter>();
        unit.AddComponent<MeshRenderer>();
        unit.GetComponent<CombineUnitMeshes>().Combined = null;
        Engine.Frame();
        // A unit that merges into its own filter is not hidden.
        Assert.True(unit.activeSelf);
        Assert.Equal(9 + 4, own.sharedMesh.vertexCount);
        Assert.Contains(new Vector3(1, 1, 0.5f), own.sharedMesh.vertices);
    }

    [Fact]
    public void SkinnedPiecesMergeIntoOneRendererWithTheirBonesAndAnAtlas()
    {
        Engine.LoadScene(Scenes.MeshTools);
        GameObject arm = Device.Find("Arm"), leg = Device.Find("Leg");
        Transform armBone = Device.Find("ArmBone").transform, legBone = Device.Find("LegBone").transform;
        Engine.Frame();
        // The source pieces are destroyed once merged.
        Assert.True(arm == null && leg == null);
        var skin = Device.Find("Rig").GetComponent<SkinnedMeshRenderer>();
        Mesh mesh = skin.sharedMesh;
        Assert.Equal(4 + 9, mesh.vertexCount);
        Assert.Equal(1, mesh.subMeshCount);
        Assert.Equal(new[] { armBone, legBone }, skin.bones);
        Assert.Equal(2, mesh.bindposes.Length);
        // The first 4 vertices belong to the arm's bone (0), the other 9 to the leg's bone (1).
        Assert.Equal(new[] { 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, mesh.boneWeights.Select(w => w.boneIndex0));
        Assert.Equal("Diffuse", skin.sharedMaterial.shader.name);
        Assert.Equal(128, skin.sharedMaterial.mainTexture.width);
        // The arm's UVs are squeezed into the atlas's left half, the leg's into its right half.
        Vector2[] uv = mesh.uv;
        Assert.All(uv.Take(4), t => Assert.InRange(t.x, 0, 0.5f));
        Assert.All(uv.Skip(4), t => Assert.InRange(t.x, 0.5f, 1));
        // The leg's last vertex takes the atlas's right edge.
        Assert.Equal(new Vector2(1, 0.5f), uv[12]);
    }

    // The rig stands at z 10: each vertex, posed by its bone through its bind pose, is where its
    // piece stood. A piece without a texture takes a white rect of its own in the atlas.
    [Fact]
    public void SkinnedPiecesKeepTheirPoseAwayFromTheOriginAndAnUntexturedPieceItsOwnRect()
    {
        Engine.LoadScene(Scenes.MeshTools);
        Device.Find("Arm").GetComponent<SkinnedMeshRenderer>().sharedMaterial.mainTexture = null;
        Engine.Frame();
        var skin = Device.Find("Rig").GetComponent<SkinnedMeshRenderer>();
        Mesh mesh = skin.sharedMesh;
        Vector3[] v = mesh.vertices;
        int[] bone = mesh.boneWeights.Select(w => w.boneIndex0).ToArray();
        Matrix4x4[] poses = mesh.bindposes;
        // Bone to world times bind pose brings each vertex back to where its piece stood.
        Vector3[] posed = v.Select((p, k) => skin.bones[bone[k]].localToWorldMatrix.MultiplyPoint3x4(poses[bone[k]].MultiplyPoint3x4(p))).ToArray();
        Assert.Contains(posed, p => Vector3.Distance(p, new Vector3(-1.5f, 1, 9.5f)) < 1e-3f);
        Assert.Contains(posed, p => Vector3.Distance(p, new Vector3(1.5f, 0, 10.5f)) < 1e-3f);
        Assert.All(posed.Take(4), p => Assert.InRange(p.z, 9.49f, 10.51f));
        // The white rect is 4 texels wide; in a 128-wide atlas that is 0.03125 in u.
        float edge = 4f / skin.sharedMaterial.mainTexture.width;
        Vector2[] uv = mesh.uv;
        Assert.All(uv.Take(4), t => Assert.InRange(t.x, 0, edge));
        Assert.All(uv.Skip(4), t => Assert.InRange(t.x, edge, 1));
    }
}

// The reduction and LOD tools, and the runtime reducer's demo.
public class MeshReductionTests : GameTest
{
    [Fact]
    public void PolyReduceCopiesTheSheetBesideItWithTheTrianglesItKept()
    {
        Engine.LoadScene(Scenes.MeshTools);
        var reduce = Device.Find("Reduced").GetComponent<PolyReduce>();
        Engine.Frame();
        // "tris" counts indices: 600 / 3 gives the sheet's 200 triangles.
        Assert.True(Printed("verts: 121 tris: 600 uvs: 121 norms: 121"));
        GameObject copy = Device.Find("Reduced(Clone)");
        Assert.Equal(new Vector3(1, 0, 15), copy.transform.position);
        // The copy's own reducer is off, so it does not reduce itself again.
        Assert.False(copy.GetComponent<PolyReduce>().enabled);
        Mesh mesh = MeshOf("Reduced(Clone)");
        Assert.Equal(200 - reduce.DeletedTris, mesh.triangles.Length / 3);
        // About half of the 200 triangles go; the 70 to 130 range leaves room for the random draw.
        Assert.InRange(reduce.DeletedTris, 70, 130);
        Assert.Equal(121, mesh.vertexCount);
        // The kept triangles are the sheet's own, in their order.
        int[] source = MeshOf("Reduced").triangles, kept = mesh.triangles;
        // Each kept triangle must match a source triangle, in the same order.
        int at = 0;
        for (int i = 0; i < source.Length && at < kept.Length; i += 3)
            if (source.Skip(i).Take(3).SequenceEqual(kept.Skip(at).Take(3))) at += 3;
        Assert.Equal(kept.Length, at);
        Engine.Run(3);
        // Three more ticks still leave only the sheet and its one copy.
        Assert.Equal(2, Object.FindObjectsOfType<MeshFilter>().Count(f => f.name.StartsWith("Reduced")));
    }

    // Every vertex keeps its uv in the copy, whatever TotalVerts says (0 unless set).
    [Theory]
    [InlineData(0)]
    [InlineData(50)]
    [InlineData(121)]
    public void PolyReduceCopiesEveryVertexsUvWhateverTotalVerts(int totalVerts)
    {
        Engine.LoadScene(Scenes.MeshTools);
        Device.Find("Reduced").GetComponent<PolyReduce>().TotalVerts = totalVerts;
        Engine.Frame();
        Mesh copy = MeshOf("Reduced(Clone)");
        Assert.Equal(MeshOf("Reduced").uv, copy.uv);
        // The uv check must not depend on how many triangles were kept.
        Assert.InRange(copy.triangles.Length / 3, 70, 130);
    }

    // The triangle budget: each triangle is kept with the chance Quality.
    [Theory]
    [InlineData(1f, 200, 200)]
    [InlineData(0.25f, 30, 70)]
    [InlineData(0f, 0, 0)]
    public void PolyReduceKeepsAboutQualityOfTheTriangles(float quality, int min, int max)
    {
        Engine.LoadScene(Scenes.MeshTools);
        Device.Find("Reduced").GetComponent<PolyReduce>().Quality = quality;
        Engine.Frame();
        // At 0.25 about 50 of 200 triangles stay; 1 keeps all of them and 0 keeps none.
        Assert.InRange(MeshOf("Reduced(Clone)").triangles.Length / 3, min, max);
    }

    [Fact]
    public void LodGenCutsOneTriangleFromItsCopyOnEachTick()
    {
        Engine.LoadScene(Scenes.MeshTools);
        var lod = Device.Find("Lod").GetComponent<LodGen>();
        Engine.Frame();
        Assert.Equal(new Vector3(1, 0, 20), lod.Copy.transform.position);
        int[] before = MeshOf("Lod(Clone)").triangles;
        lod.CurrentTri = 0;
        lod.DeleteTri = true;
        Engine.Frame();
        lod.DeleteTri = true;
        Engine.Frame();
        // The flag clears itself after each cut, so each tick cuts at most one triangle.
        Assert.False(lod.DeleteTri);
        // Two cuts at triangle 0 remove the first two triangles, 6 indices.
        Assert.Equal(before.Skip(6), MeshOf("Lod(Clone)").triangles);
        // Only the copy is cut; the source keeps its 8 triangles.
        Assert.Equal(8, MeshOf("Lod").triangles.Length / 3);
    }

    [Fact]
    public void LodGenCutsWholeTheTrianglePickedByCurrentTri()
    {
        Engine.LoadScene(Scenes.MeshTools);
        var lod = Device.Find("Lod").GetComponent<LodGen>();
        Engine.Frame();
        int[] before = MeshOf("Lod(Clone)").triangles;
        lod.CurrentTri = 4;
        lod.DeleteTri = true;
        Engine.Frame();
        // Triangle 4 covers indices 12 to 14.
        Assert.Equal(before.Take(12).Concat(before.Skip(15)), MeshOf("Lod(Clone)").triangles);
    }

    [Fact]
    public void FlipnormMirrorsTheUCoordinatesAndLeavesTheNormals()
    {
        Engine.LoadScene(Scenes.MeshTools);
        var flip = Device.Find("Mirror").GetComponent<Flipnorm>();
        Mesh before = MeshOf("Mirror");
        flip.FlipNormals = true;
        Engine.Frame();
        Assert.False(flip.FlipNormals);
        Mesh after = MeshOf("Mirror");
        Assert.Equal(before.uv.Select(t => new Vector2(1 - t.x, t.y)), after.uv);
        // Only u is mirrored; the normals stay as they were.
        Assert.Equal(before.normals, after.normals);
    }

    [Fact]
    public void TheDemoButtonRunsTheReducerOnTheTaggedCat()
    {
        Engine.LoadScene(Scenes.MeshOperatorDemo);
        Engine.Frame();
        GameObject cat = Device.Find("catlast(Clone)");
        Assert.Equal(new Vector3(-299, 1, 1.3f), cat.transform.position);
        Assert.Same(Device.Find("MeshReducer").GetComponent<RuntimeMeshOperatorController>(), RuntimeMeshOperatorController.instance);
        Device.Execute("gui Operate Mesh!");
        Engine.Frame();
        Assert.True(Printed("siekcem"));
        Assert.True(Printed("All operations have been started"));
        var adapter = cat.GetComponent<MeshAdapter>();
        // The adapter is switched off once the reducer has taken its mesh data.
        Assert.False(adapter.enabled);
        Assert.Equal(25, adapter.meshData.vertices.Length);
        Assert.Equal(cat.GetComponent<MeshFilter>().sharedMesh.triangles, adapter.meshData.triangles[0]);

        RuntimeMeshOperatorController.instance.processObjectsByTag = false;
        RuntimeMeshOperatorController.instance.Operate();
        // With selection by tag off, nothing is picked and only the warning is printed.
        Assert.True(Printed("Warning: Runtime Mesh Reducer warning: no objects found to be combined."));
    }

    // The cat is picked by its tag and by its layer, and reduced once.
    [Fact]
    public void AnObjectPickedByTagAndLayerIsReducedOnce()
    {
        Engine.LoadScene(Scenes.MeshOperatorDemo);
        Engine.Frame();
        RuntimeMeshOperatorController.instance.processObjectsByLayer = true;
        Device.Execute("gui Operate Mesh!");
        Engine.Frame();
        // An object matched by both tag and layer still gets a single adapter.
        Assert.Single(Device.Find("catlast(Clone)").GetComponentsInChildren<MeshAdapter>());
    }
}
