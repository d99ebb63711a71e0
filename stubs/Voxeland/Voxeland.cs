// Stand-in for the Voxeland voxel-terrain asset: the parts its terrain generators (src/Voxeland/
// _Generators.cs) use. Matrix2<T> is a rectangle of cells in absolute coordinates; Noise is a small
// deterministic value noise; Data keeps the terrain as columns, each a stack of block runs from
// y = 0 up, with only the heightmap operations the generators call (no meshing or rendering).
using System;
using System.Collections.Generic;

namespace Voxeland
{
    /// <summary>Cells [offsetX, offsetX+sizeX) x [offsetZ, offsetZ+sizeZ), stored row by row along x
    /// within z: array[(z-offsetZ)*sizeX + (x-offsetX)].</summary>
    public class Matrix2<T>
    {
        public int offsetX, offsetZ, sizeX, sizeZ;
        public T[] array;

        /// <summary>After SetPos(x, z): the values at (x,z), (x-1,z), (x+1,z), (x,z-1) and (x,z+1);
        /// a neighbour outside the rectangle reads as the cell itself.</summary>
        public T current, prevX, nextX, prevZ, nextZ;

        public Matrix2(int sizeX, int sizeZ)
        {
            this.sizeX = sizeX;
            this.sizeZ = sizeZ;
            array = new T[sizeX * sizeZ];
        }

        /// <summary>A matrix over the same cells as source, every value default (the glen generator
        /// builds its bedrock and its added layer, from zero, on these).</summary>
        public Matrix2(Matrix2<T> source) : this(source.sizeX, source.sizeZ)
        {
            offsetX = source.offsetX;
            offsetZ = source.offsetZ;
        }

        /// <summary>The cell at absolute coordinates (x, z).</summary>
        public T this[int x, int z]
        {
            get => array[Index(x, z)];
            set => array[Index(x, z)] = value;
        }

        int Index(int x, int z)
        {
            if (!CheckInRange(x, z))
                throw new IndexOutOfRangeException("Matrix2: (" + x + ", " + z + ") is outside the rectangle at (" + offsetX + ", " + offsetZ + ") of size " + sizeX + " x " + sizeZ);
            return (z - offsetZ) * sizeX + (x - offsetX);
        }

        public bool CheckInRange(int x, int z) =>
            x >= offsetX && x < offsetX + sizeX && z >= offsetZ && z < offsetZ + sizeZ;

        /// <summary>Fills every cell with value.</summary>
        public void Reset(T value)
        {
            for (int i = 0; i < array.Length; i++) array[i] = value;
        }

        public void SetPos(int x, int z)
        {
            current = this[x, z];
            prevX = CheckInRange(x - 1, z) ? this[x - 1, z] : current;
            nextX = CheckInRange(x + 1, z) ? this[x + 1, z] : current;
            prevZ = CheckInRange(x, z - 1) ? this[x, z - 1] : current;
            nextZ = CheckInRange(x, z + 1) ? this[x, z + 1] : current;
        }
    }

    /// <summary>Deterministic noise over integer cells.</summary>
    public static class Noise
    {
        /// <summary>Value noise in 0..1: octaves from a cell size of `size` down, each half the size of
        /// the last and weighted `detail` times the one before.</summary>
        public static float Fractal(int x, int z, float size, float detail)
        {
            float cell = Math.Max(size, 1f);
            float weight = 1f, sum = 0f, total = 0f;
            for (int octave = 0; octave < 8; octave++)
            {
                sum += weight * Smooth(x / cell, z / cell, octave);
                total += weight;
                cell *= 0.5f;
                weight *= detail;
                if (cell < 1f || weight < 0.001f) break;
            }
            return total > 0f ? sum / total : 0.5f;
        }

        /// <summary>A value in 0..1 fixed by the cell and the seed.</summary>
        public static float Random(int x, int z, int seed) => Hash(x, z, seed) / (float)uint.MaxValue;

        // Lattice values at the four corners, blended with smoothstep weights.
        static float Smooth(float fx, float fz, int seed)
        {
            int x0 = (int)Math.Floor(fx), z0 = (int)Math.Floor(fz);
            float tx = fx - x0, tz = fz - z0;
            tx = tx * tx * (3f - 2f * tx);
            tz = tz * tz * (3f - 2f * tz);
            float a = Random(x0, z0, seed), b = Random(x0 + 1, z0, seed);
            float c = Random(x0, z0 + 1, seed), d = Random(x0 + 1, z0 + 1, seed);
            float bottom = a + (b - a) * tx, top = c + (d - c) * tx;
            return bottom + (top - bottom) * tz;
        }

        static uint Hash(int x, int z, int seed)
        {
            unchecked
            {
                uint h = (uint)x * 0x8da6b343u ^ (uint)z * 0xd8163841u ^ (uint)seed * 0xcb1ab31fu;
                h ^= h >> 16;
                h *= 0x7feb352du;
                h ^= h >> 15;
                h *= 0x846ca68bu;
                h ^= h >> 16;
                return h;
            }
        }
    }

    /// <summary>The voxel terrain: per column, runs of one block type each, stacked from y = 0.
    /// Type 0 is empty. Heightmap values are rounded to whole blocks.</summary>
    public class Data
    {
        struct Run
        {
            public byte type;
            public int top; // exclusive: the run fills y below top, down to the previous run's top
        }

        readonly Dictionary<(int, int), List<Run>> columns = new Dictionary<(int, int), List<Run>>();

        /// <summary>The height of the column at (x, z): 0 when it is empty.</summary>
        public int GetHeight(int x, int z) => columns.TryGetValue((x, z), out List<Run> runs) ? Top(runs) : 0;

        /// <summary>The block type at (x, y, z): 0 when empty.</summary>
        public byte GetBlock(int x, int y, int z)
        {
            if (y < 0 || !columns.TryGetValue((x, z), out List<Run> runs)) return 0;
            foreach (Run r in runs)
                if (y < r.top) return r.type;
            return 0;
        }

        /// <summary>Raises each column lower than the heights up to them with `type`.</summary>
        public void MaxHeightmap(Matrix2<float> heights, byte type, int margins)
        {
            Each(heights, margins, (runs, h) => { if (h > Top(runs)) Push(runs, type, h); });
        }

        /// <summary>Cuts each column higher than the heights down to them.</summary>
        public void ClampHeightmap(Matrix2<float> heights, int margins)
        {
            Each(heights, margins, Cut);
        }

        /// <summary>Cuts each column down to the heights, then extends its top block type up to them.</summary>
        public void ClampExtrudeHeightmap(Matrix2<float> heights, int margins)
        {
            Each(heights, margins, (runs, h) =>
            {
                Cut(runs, h);
                if (runs.Count > 0 && h > Top(runs)) Push(runs, runs[runs.Count - 1].type, h);
            });
        }

        /// <summary>Puts a layer of `type` on each column, as thick as the heights say.</summary>
        public void AddHeightmap(Matrix2<float> heights, byte type, int margins)
        {
            Each(heights, margins, (runs, h) => { if (h > 0) Push(runs, type, Top(runs) + h); });
        }

        // Every cell of the matrix but its `margins` border cells, with the value rounded to blocks.
        void Each(Matrix2<float> m, int margins, Action<List<Run>, int> apply)
        {
            for (int z = m.offsetZ + margins; z < m.offsetZ + m.sizeZ - margins; z++)
                for (int x = m.offsetX + margins; x < m.offsetX + m.sizeX - margins; x++)
                {
                    if (!columns.TryGetValue((x, z), out List<Run> runs))
                        columns[(x, z)] = runs = new List<Run>();
                    apply(runs, Math.Max(0, (int)Math.Floor(m[x, z] + 0.5f)));
                }
        }

        static int Top(List<Run> runs) => runs.Count > 0 ? runs[runs.Count - 1].top : 0;

        // Fills from the current top up to `top` with `type`, joining a run of the same type.
        static void Push(List<Run> runs, byte type, int top)
        {
            if (top <= Top(runs)) return;
            if (runs.Count > 0 && runs[runs.Count - 1].type == type) runs.RemoveAt(runs.Count - 1);
            runs.Add(new Run { type = type, top = top });
        }

        static void Cut(List<Run> runs, int height)
        {
            while (runs.Count > 0 && runs[runs.Count - 1].top > height)
            {
                Run last = runs[runs.Count - 1];
                runs.RemoveAt(runs.Count - 1);
                int bottom = Top(runs);
                if (height > bottom) runs.Add(new Run { type = last.type, top = height });
            }
        }
    }
}
