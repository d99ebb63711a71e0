using UnityEngine;
using Voxeland;
using Xunit;

// The Voxeland generators fill a small height map, and the result goes into the voxel data.
public class TerrainGeneratorTests : GameTest
{
    static Matrix2<float> Noise(int offsetX, float ruffle = 1)
    {
        var heights = new Matrix2<float>(64, 64) { offsetX = offsetX };
        new NoiseGenerator { amount = 10, size = 32, uplift = 1.5f, ruffle = ruffle }.Generate(heights);
        return heights;
    }

    [Fact]
    public void LevelTextureAndNoiseFillTheGrid()
    {
        var heights = new Matrix2<float>(16, 16);
        new LevelGenerator { level = 3 }.Generate(heights);
        Assert.All(heights.array, h => Assert.Equal(4, h));
        var texture = new Texture2D(8, 4);
        texture.SetPixel(5, 2, new Color(0.5f, 0, 0));
        new TextureGenerator { texture = texture, scale = 10 }.Generate(heights);
        Assert.Equal(9, heights[5, 2]);
        Assert.Equal(4, heights[2, 5]);
        Assert.Equal(4, heights[12, 12]);

        Matrix2<float> noise = Noise(100);
        Assert.Equal(noise.array, Noise(100).array);
        float low = Mathf.Min(noise.array), high = Mathf.Max(noise.array);
        Assert.True(high - low > 2 && low >= 5 && high <= 16, low + ".." + high);
        // Without the ruffle, the noise follows world cells: a grid one cell on has the same hills
        // where the two overlap.
        Matrix2<float> smooth = Noise(100, 0), next = Noise(101, 0);
        for (int z = 0; z < 64; z++)
            for (int x = 101; x < 164; x++)
                Assert.Equal(smooth[x, z], next[x, z]);
    }

    // On flat ground every glen is the lowest: the ground stays flat and takes the glens' soil.
    [Fact]
    public void GlensOnFlatGroundLayTheirSoilAndLeaveItFlat()
    {
        var heights = new Matrix2<float>(64, 64);
        heights.Reset(10);
        new GlenGenerator { glenNum = 2, minRadius = 6, maxRadius = 10, depth = 5 }.Generate(heights, out Matrix2<float> bedrock, out Matrix2<float> additional, 4);
        Assert.All(heights.array, h => Assert.Equal(10, h, 3));
        Assert.All(bedrock.array, b => Assert.InRange(b, 5, 10));
        Assert.True(Mathf.Max(additional.array) > 1);
    }

    [Fact]
    public void GlensFlattenHollowsWhoseSoilLiesOnTheBedrockInTheData()
    {
        Matrix2<float> heights = Noise(0, 0);
        float[] before = (float[])heights.array.Clone();
        var glen = new GlenGenerator { glenNum = 2, minRadius = 6, maxRadius = 10, depth = 5 };
        glen.Generate(heights, out Matrix2<float> bedrock, out Matrix2<float> additional, 4);

        int deepest = 0;
        for (int i = 0; i < heights.array.Length; i++)
        {
            Assert.InRange(additional.array[i], 0, 5);
            Assert.Equal(heights.array[i], bedrock.array[i] + additional.array[i], 3);
            if (additional.array[i] > additional.array[deepest]) deepest = i;
        }
        Assert.True(additional.array[deepest] > 1);
        // Around a glen's deepest soil the ground is flatter than it was; within the margins the
        // glens leave the ground alone.
        int dx = deepest % 64, dz = deepest / 64;
        float lowNow = 99, highNow = 0, lowBefore = 99, highBefore = 0;
        for (int x = dx - 3; x <= dx + 3; x++)
            for (int z = dz - 3; z <= dz + 3; z++)
            {
                lowNow = Mathf.Min(lowNow, heights[x, z]); highNow = Mathf.Max(highNow, heights[x, z]);
                lowBefore = Mathf.Min(lowBefore, before[z * 64 + x]); highBefore = Mathf.Max(highBefore, before[z * 64 + x]);
            }
        Assert.True(highNow - lowNow < highBefore - lowBefore, (highNow - lowNow) + " / " + (highBefore - lowBefore));
        for (int k = 0; k < 64; k++)
            foreach (var (x, z) in new[] { (k, 0), (k, 63), (0, k), (63, k), (k, 3), (3, k) })
            {
                Assert.Equal(before[z * 64 + x], heights[x, z]);
                Assert.Equal(0, additional[x, z]);
            }

        // A tall flat level cut down to the heights, then the bedrock under a soil layer of type 3.
        var data = new Data();
        var level = new Matrix2<float>(64, 64);
        level.Reset(30);
        new BaseGenerator().ToData(data, level);
        new BaseGenerator().ToData(data, heights);
        for (int x = 0; x < 64; x++)
            for (int z = 0; z < 64; z++)
                Assert.Equal(Mathf.RoundToInt(heights[x, z]), data.GetHeight(x, z));
        new BaseGenerator { type = 3 }.ToData(data, bedrock, additional);
        int rock = Mathf.RoundToInt(bedrock[dx, dz]), top = data.GetHeight(dx, dz);
        Assert.Equal(rock + Mathf.RoundToInt(additional[dx, dz]), top);
        Assert.Equal(1, data.GetBlock(dx, rock - 1, dz));
        Assert.Equal(3, data.GetBlock(dx, top - 1, dz));
    }
}
