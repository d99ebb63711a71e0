using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// Each character's animations are baked into meshes per frame and per LOD before the battle
// can start, then every soldier is drawn from them with its own LOD, play time and crossfades.
public class CrowdRenderTests : GameTest
{
    static CharacterRenderer.CharacterTransform[] Soldiers() => CharacterRenderer.AllCharacters.SelectMany(c => c.CharacterRenders).ToArray();

    [Fact]
    public void EveryAnimationIsBakedFrameByFrameForEachLodBeforeTheStartPrompt()
    {
        Menu((1, 0, 10), (2, 1, 10));
        StartAndSpawn();

        Assert.True(Printed("Meshes disabled"));
        CharacterRenderer[] renderers = Object.FindObjectsOfType<CharacterRenderer>();
        Assert.Equal(2, renderers.Length);
        foreach (CharacterRenderer r in renderers)
        {
            CharacterRenderer.SolidAnimation[] animations = r.TheDude.Animations;
            // One second of frames at FrameRate, whatever the clip's length; the transition
            // only its CrossFadeTime share of them.
            Assert.All(animations.Take(7), a => Assert.Equal(15, a.TotalFrames));
            Assert.Equal((int)(15 * 0.3f), animations[7].TotalFrames);
            // Every frame playback reaches is baked, for both LODs.
            Assert.All(animations, a => Assert.All(a.LOD, l => Assert.True(l.Meshes.Count >= a.TotalFrames)));
            Assert.Equal(animations.Sum(a => a.LOD[0].Meshes.Count) * 2, r.MeshesGenerated);
            Assert.All(animations, a => Assert.Equal(a.LOD[0].Meshes.Count, a.LOD[1].Meshes.Count));
        }
        Assert.Equal(ThreadedMovement.Units.Count, Soldiers().Length);
    }

    // Each baked frame is a mesh of its own; a renderer destroyed leaves the others and the
    // companies working from the shared list.
    [Fact]
    public void EachFrameIsItsOwnMeshAndTheOtherRenderersOutliveADestroyedOne()
    {
        Menu((1, 0, 10), (2, 1, 10));
        StartAndSpawn();
        CharacterRenderer[] renderers = Object.FindObjectsOfType<CharacterRenderer>();
        foreach (CharacterRenderer r in renderers)
            Assert.All(r.TheDude.Animations, a => Assert.All(a.LOD, l => Assert.Equal(l.Meshes.Count, l.Meshes.Select(m => m.Mesh[0]).Distinct().Count())));

        Object.Destroy(renderers[0]);
        Device.Execute("key K");
        Engine.Run(3);
        var kept = CharacterRenderer.AllCharacters.Single(c => c.CharacterName == renderers[1].TheDude.CharacterName).CharacterRenders;
        float played = kept.Sum(s => s.PlayTime);
        Engine.Run(5);
        Assert.NotEqual(played, kept.Sum(s => s.PlayTime));
        Assert.DoesNotContain(Engine.Output, l => l.Contains("Exception") && (l.Contains("CharacterRenderer") || l.Contains("CompanyAI")));
    }

    [Fact]
    public void EachSoldierTakesTheLodOfItsDistanceFromTheCamera()
    {
        Menu((1, 0, 10), (2, 1, 10));
        CompanyAI[] companies = StartAndSpawn();
        Camera.main.transform.position = companies[0].transform.position + Vector3.up * 5;
        Engine.Run(15);

        float far = Object.FindObjectsOfType<CharacterRenderer>()[0].TheDude.CharacterMeshLOD[1].LODDistance;
        var soldiers = Soldiers();
        Assert.All(soldiers, s => Assert.Equal(s.PlayerDistance > far ? 1 : 0, s.Lod));
        Assert.Contains(soldiers, s => s.Lod == 0);
        Assert.Contains(soldiers, s => s.Lod == 1);
    }

    [Fact]
    public void SoldiersStartingToWalkCrossFadeFromIdleAndPlayWithinTheirClips()
    {
        Menu((1, 0, 10), (1, 1, 10));
        StartAndSpawn();
        Device.Execute("key K");
        bool crossed = false;
        for (int f = 0; f < 1200 && !crossed; f++)
        {
            Engine.Frame();
            crossed = Soldiers().Any(s => s.CrossFading && s.CrossFadeId == 7 && s.Animation == 1);
            Assert.All(Soldiers().Where(s => s.Sold.HP > 0), s => Assert.InRange(s.PlayTime, 0, s.MaxPlay + 1));
        }
        Assert.True(crossed);
    }
}
