using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

// A blood burst bakes its frames, hits replay them as decals, a decal settles on the floor.
public class BloodTests : GameTest
{
    static PartielRender BakedBurst()
    {
        Engine.LoadScene(Scenes.BloodDemo);
        var burst = Device.Find("Blood").GetComponent<PartielRender>();
        RunUntil(() => burst.gameObject.activeSelf && burst.AnimFrames > 0 && !burst.BakeParticles, 300);
        return burst;
    }

    [Fact]
    public void ABurstSwitchedOnBakesItsFallUntilAllDropsLieFlatAndHitsSpawnDecals()
    {
        Engine.LoadScene(Scenes.BloodDemo);
        GameObject emitter = Device.Find("Blood");
        var burst = emitter.GetComponent<PartielRender>();
        Engine.Run(10);
        Assert.False(emitter.activeSelf);
        Engine.Run(2);
        Assert.True(burst.enabled);
        Assert.Equal(-400, emitter.transform.position.y);
        Assert.Equal(12, emitter.transform.childCount);

        RunUntil(() => !burst.BakeParticles, 300);
        Assert.True(burst.AnimFrames > 5);
        Assert.Equal(burst.AnimFrames, burst.MeshAnimations.Count);
        Assert.Equal(burst.AnimFrames / 30f, burst.AnimTime, 4);
        Mesh first = burst.MeshAnimations[0], last = burst.MeshAnimations[burst.AnimFrames - 1];
        Assert.Equal(12 * 4, first.vertexCount);
        Assert.Equal(12 * 2, first.triangles.Length / 3);
        // The drops start half a unit above the emitter and end lying flat 0.05 above it.
        Assert.Contains(first.vertices, v => v.y > 0.3f);
        Assert.All(last.vertices, v => Assert.Equal(0.05f, v.y, 3));
        Assert.NotEqual(first.vertices, last.vertices);

        // Hits as CompanyAI makes them: near the camera they queue decals, far away nothing.
        var ground = new Vector3(3, 0, 4);
        burst.SpawnParticle(ground, true, 5, Vector3.up, Quaternion.identity);
        burst.SpawnParticle(ground + Vector3.right, true, 12, Vector3.up, Quaternion.identity);
        Assert.Equal(2, burst.TotalDecals);
        burst.SpawnParticle(ground, true, 30, Vector3.up, Quaternion.identity);
        Assert.Equal(2, burst.TotalDecals);
        burst.SpawnTest = true;
        Engine.Frame();
        Assert.False(burst.SpawnTest);
        Assert.Equal(3, burst.TotalDecals);
    }

    [Fact]
    public void ADecalDroppedAboveTheFloorSettlesOnItFacingUp()
    {
        Engine.LoadScene(Scenes.BloodDemo);
        Transform decal = Device.Find("Decal").transform;
        Engine.Frame();
        Assert.Equal(new Vector3(2, 0.1f, 1), decal.position);
        Assert.True(Vector3.Distance(Vector3.up, decal.rotation * Vector3.back) < 1e-4f);
        decal.position = new Vector3(2, 5, 1);
        Engine.Run(3);
        Assert.Equal(5, decal.position.y);
    }

    // The decal rules: at most MaxDecals, the oldest dropped; after playback a decal that does not
    // stay, or lies on a steep normal, is dropped.
    [Fact]
    public void DecalsAreCappedAndOnlyStayingOnesOnFlatGroundOutliveTheirPlayback()
    {
        PartielRender burst = BakedBurst();
        burst.MaxDecals = 20;
        for (int i = 0; i < 23; i++) burst.SpawnParticle(new Vector3(i, 0, 0), true, 1, Vector3.up, Quaternion.identity);
        Assert.Equal(20, burst.TotalDecals);

        burst.MaxDecals = 200;
        burst.SpawnParticle(Vector3.zero, false, 1, Vector3.up, Quaternion.identity);
        burst.SpawnParticle(Vector3.zero, true, 1, new Vector3(0.8f, 0.6f, 0), Quaternion.identity);
        Assert.Equal(22, burst.TotalDecals);
        Engine.Run((int)(burst.AnimTime * 30) + 2);
        burst.SpawnParticle(Vector3.zero, true, 1, Vector3.up, Quaternion.identity);
        Assert.Equal(21, burst.TotalDecals);
    }
}
