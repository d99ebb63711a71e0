// Stand-in for the Unity engine: meshes, materials, shaders, textures, cameras, lights and
// renderers. Rendering itself is a plain state holder; mesh data is real.
using System;
using System.Collections.Generic;
using BigGustave;
using StandIn;

namespace UnityEngine
{
    public struct BoneWeight
    {
        int index0, index1, index2, index3;
        float w0, w1, w2, w3;

        public int boneIndex0 { get => index0; set => index0 = value; }
        public int boneIndex1 { get => index1; set => index1 = value; }
        public int boneIndex2 { get => index2; set => index2 = value; }
        public int boneIndex3 { get => index3; set => index3 = value; }
        public float weight0 { get => w0; set => w0 = value; }
        public float weight1 { get => w1; set => w1 = value; }
        public float weight2 { get => w2; set => w2 = value; }
        public float weight3 { get => w3; set => w3 = value; }
    }

    public struct CombineInstance
    {
        Mesh m_Mesh;
        int m_SubMeshIndex;
        Matrix4x4 m_Transform;

        public Mesh mesh { get => m_Mesh; set => m_Mesh = value; }
        public int subMeshIndex { get => m_SubMeshIndex; set => m_SubMeshIndex = value; }
        public Matrix4x4 transform { get => m_Transform; set => m_Transform = value; }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Color[] cols = new Color[0];
        BoneWeight[] weights = new BoneWeight[0];
        Matrix4x4[] poses = new Matrix4x4[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        internal Vector3 boundsMin, boundsMax;
        // The MeshFilter whose .mesh made (or was given) this mesh as its own instance.
        internal MeshFilter instanceOf;

        // Setting the vertices with a new count resizes the other per-vertex arrays, as Unity does.
        public Vector3[] vertices
        {
            get => (Vector3[])verts.Clone();
            set
            {
                verts = Copy(value);
                if (norms.Length > 0) Array.Resize(ref norms, verts.Length);
                if (uvs.Length > 0) Array.Resize(ref uvs, verts.Length);
                if (cols.Length > 0) Array.Resize(ref cols, verts.Length);
                if (weights.Length > 0) Array.Resize(ref weights, verts.Length);
            }
        }

        /// <summary>
        /// These setters keep an array of any length. Unity refuses normals, uv, colours or bone
        /// weights whose length differs from the vertex count and logs an error.
        /// </summary>
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = Copy(value); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = Copy(value); }
        public Color[] colors { get => (Color[])cols.Clone(); set => cols = Copy(value); }
        public BoneWeight[] boneWeights { get => (BoneWeight[])weights.Clone(); set => weights = Copy(value); }
        public Matrix4x4[] bindposes { get => (Matrix4x4[])poses.Clone(); set => poses = Copy(value); }
        public int vertexCount => verts.Length;

        // All sub-meshes' triangles one after the other; setting them leaves one sub-mesh.
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (int[] s in subMeshes) all.AddRange(s);
                return all.ToArray();
            }
            // Indices are not checked against the vertex count here, whereas Unity logs an error
            // and rejects triangles whose indices point past the vertices.
            set => subMeshes = new List<int[]> { Copy(value) };
        }

        public int subMeshCount
        {
            get => subMeshes.Count;
            set
            {
                if (value < 0) value = 0;
                while (subMeshes.Count > value) subMeshes.RemoveAt(subMeshes.Count - 1);
                while (subMeshes.Count < value) subMeshes.Add(new int[0]);
            }
        }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= subMeshes.Count)
            {
                Debug.LogError("Failed getting triangles. Submesh index is out of bounds.");
                return new int[0];
            }
            return (int[])subMeshes[submesh].Clone();
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0 || submesh >= subMeshes.Count)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }
            subMeshes[submesh] = Copy(triangles);
        }

        public void Clear()
        {
            verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0];
            cols = new Color[0]; weights = new BoneWeight[0];
            subMeshes = new List<int[]> { new int[0] };
            boundsMin = boundsMax = Vector3.zero;
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { boundsMin = boundsMax = Vector3.zero; return; }
            boundsMin = boundsMax = verts[0];
            foreach (Vector3 v in verts)
            {
                boundsMin = Vector3.Min(boundsMin, v);
                boundsMax = Vector3.Max(boundsMax, v);
            }
        }

        // Each vertex gets the sum of its faces' normals weighted by their area, normalised.
        public void RecalculateNormals()
        {
            var sum = new Vector3[verts.Length];
            foreach (int[] tris in subMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    if ((uint)a >= (uint)verts.Length || (uint)b >= (uint)verts.Length || (uint)c >= (uint)verts.Length) continue;
                    Vector3 n = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]);
                    sum[a] += n; sum[b] += n; sum[c] += n;
                }
            for (int i = 0; i < sum.Length; i++) sum[i] = sum[i].normalized;
            norms = sum;
        }

        /// <summary>
        /// Does nothing: this stub stores no tangents, while Unity computes them from the normals
        /// and the first UV set.
        /// </summary>
        public void RecalculateTangents() { }

        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) => CombineMeshes(combine, mergeSubMeshes, true);

        // Replaces this mesh's data with the instances' meshes one after the other; each instance
        // brings the triangles of its sub-mesh, in one sub-mesh or one each.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var parts = new List<CombineInstance>();
            foreach (CombineInstance ci in combine ?? new CombineInstance[0]) if (ci.mesh) parts.Add(ci);
            bool hasNormals = false, hasUv = false, hasColors = false, hasWeights = false;
            int count = 0;
            foreach (CombineInstance ci in parts)
            {
                Mesh m = ci.mesh;
                count += m.verts.Length;
                hasNormals |= m.norms.Length > 0; hasUv |= m.uvs.Length > 0;
                hasColors |= m.cols.Length > 0; hasWeights |= m.weights.Length > 0;
            }
            var v = new Vector3[count];
            var n = new Vector3[hasNormals ? count : 0];
            var t = new Vector2[hasUv ? count : 0];
            var c = new Color[hasColors ? count : 0];
            var w = new BoneWeight[hasWeights ? count : 0];
            var subs = new List<int[]>();
            var merged = new List<int>();
            int offset = 0;
            foreach (CombineInstance ci in parts)
            {
                Mesh m = ci.mesh;
                for (int i = 0; i < m.verts.Length; i++)
                {
                    int k = offset + i;
                    v[k] = useMatrices ? ci.transform.MultiplyPoint3x4(m.verts[i]) : m.verts[i];
                    if (hasNormals && i < m.norms.Length) n[k] = useMatrices ? ci.transform.MultiplyVector(m.norms[i]).normalized : m.norms[i];
                    if (hasUv && i < m.uvs.Length) t[k] = m.uvs[i];
                    if (hasColors) c[k] = i < m.cols.Length ? m.cols[i] : Color.white;
                    if (hasWeights && i < m.weights.Length) w[k] = m.weights[i];
                }
                int[] tris = ci.subMeshIndex >= 0 && ci.subMeshIndex < m.subMeshes.Count ? m.subMeshes[ci.subMeshIndex] : new int[0];
                var shifted = new int[tris.Length];
                for (int i = 0; i < tris.Length; i++) shifted[i] = tris[i] + offset;
                if (mergeSubMeshes) merged.AddRange(shifted); else subs.Add(shifted);
                offset += m.verts.Length;
            }
            if (mergeSubMeshes || subs.Count == 0) subs = new List<int[]> { merged.ToArray() };
            verts = v; norms = n; uvs = t; cols = c; weights = w; poses = new Matrix4x4[0];
            subMeshes = subs;
            RecalculateBounds();
        }

        // Instantiate(Mesh) and BakeMesh: a deep copy of all data.
        internal Mesh Copy()
        {
            var m = new Mesh { name = name };
            m.CopyFrom(this);
            return m;
        }

        internal void CopyFrom(Mesh from)
        {
            verts = Copy(from.verts); norms = Copy(from.norms); uvs = Copy(from.uvs); cols = Copy(from.cols);
            weights = Copy(from.weights); poses = Copy(from.poses);
            subMeshes = new List<int[]>();
            foreach (int[] s in from.subMeshes) subMeshes.Add(Copy(s));
            boundsMin = from.boundsMin; boundsMax = from.boundsMax;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        // The Renderer whose .material made this copy.
        internal Renderer instanceOf;

        public Material(Shader shader)
        {
            this.shader = shader;
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTextureOffset = source.mainTextureOffset;
            enableInstancing = source.enableInstancing;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public bool enableInstancing { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public Texture mainTexture
        {
            get => textures.TryGetValue("_MainTex", out Texture t) ? t : null;
            set => textures["_MainTex"] = value;
        }

        public void SetColor(string name, Color color) => colors[name] = color;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0f;

        public string GetTag(string tag, bool searchFallbacks, string defaultValue)
            => shader != null && shader.tags.TryGetValue(tag, out string value) ? value : defaultValue;
    }

    /// <summary>
    /// Holds no properties in this stub, whereas Unity's block stores per-renderer overrides such
    /// as colours and floats.
    /// </summary>
    public class MaterialPropertyBlock { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        // Global shader state; touched only from the main thread. Colours and vectors share one
        // table, and ints are kept as floats, as on the GPU.
        static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();
        static readonly Dictionary<string, Vector4> globalVectors = new Dictionary<string, Vector4>();
        static readonly Dictionary<string, Texture> globalTextures = new Dictionary<string, Texture>();
        static readonly HashSet<string> keywords = new HashSet<string>();

        // The shader's SubShader tags (such as "RenderType"), which the host may fill in.
        internal readonly Dictionary<string, string> tags = new Dictionary<string, string>();

        Shader() { }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Any name gives a shader, made on the first request and reused after. Unity returns
            // null when no shader of that name exists.
            if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
            return s;
        }

        public static void SetGlobalFloat(string name, float value) => globalFloats[name] = value;
        public static void SetGlobalInt(string name, int value) => globalFloats[name] = value;
        public static void SetGlobalVector(string name, Vector4 value) => globalVectors[name] = value;
        public static void SetGlobalColor(string name, Color value) => globalVectors[name] = new Vector4(value.r, value.g, value.b, value.a);
        public static void SetGlobalTexture(string name, Texture value) => globalTextures[name] = value;
        public static void EnableKeyword(string keyword) => keywords.Add(keyword);
        public static void DisableKeyword(string keyword) => keywords.Remove(keyword);

        public static float GetGlobalFloat(string name) => globalFloats.TryGetValue(name, out float f) ? f : 0f;
        public static Vector4 GetGlobalVector(string name) => globalVectors.TryGetValue(name, out Vector4 v) ? v : default;
        public static Texture GetGlobalTexture(string name) => globalTextures.TryGetValue(name, out Texture t) ? t : null;
        public static bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);

        // What the device's shader command shows: a keyword's state or a global's value.
        internal static object Global(string name)
        {
            if (keywords.Contains(name)) return "on";
            if (globalFloats.TryGetValue(name, out float f)) return f;
            if (globalVectors.TryGetValue(name, out Vector4 v)) return v;
            return globalTextures.TryGetValue(name, out Texture t) ? t : "off (or not set)";
        }

        // Called by Engine.Reset: drops the shaders, the shader globals and the other static
        // rendering state.
        internal static void Reset()
        {
            found.Clear(); globalFloats.Clear(); globalVectors.Clear(); globalTextures.Clear(); keywords.Clear();
            RenderTexture.active = null;
            QualitySettings.Reset();
            Gizmos.color = Color.white;
        }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9, ARGBFloat = 11 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    public class Texture : Object
    {
        int w, h;

        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// format and mipmap are ignored. Pixels are kept as full Color values with alpha whatever
        /// the format, and no mip levels exist. Unity stores data in the given format, so RGB24
        /// drops alpha there and EncodeToPNG writes no alpha channel.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) => Resize(width, height);

        static Texture2D white;

        // Unity's built-in 4 x 4 white texture, one for the whole run.
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4) { name = "UnityWhite" };
                    for (int i = 0; i < white.pixels.Length; i++) white.pixels[i] = Color.white;
                }
                return white;
            }
        }

        // A Texture2D's size changes only through PackTextures here.
        public override int width { get => base.width; set => throw new NotSupportedException("Texture2D.width can not be set."); }
        public override int height { get => base.height; set => throw new NotSupportedException("Texture2D.height can not be set."); }

        void Resize(int w, int h)
        {
            base.width = Math.Max(0, w);
            base.height = Math.Max(0, h);
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        // Coordinates outside the texture repeat, as with the default wrap mode.
        public Color GetPixel(int x, int y)
        {
            if (pixels.Length == 0) return default;
            x = ((x % width) + width) % width;
            y = ((y % height) + height) % height;
            return pixels[y * width + x];
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < pixels.Length)
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available in the source array.");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public void Apply() { }

        // Copies from RenderTexture.active; the screen, and anything outside the render texture, reads black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int fx = sx + x, fy = sy + y;
                    bool inside = from != null && fx >= 0 && fy >= 0 && fx < from.width && fy < from.height;
                    SetPixel(destX + x, destY + y, inside ? from.pixels[fy * from.width + fx] : Color.black);
                }
        }

        // An 8-bit RGBA PNG, encoded by BigGustave; Unity's rows go bottom-up, a PNG's top-down.
        public byte[] EncodeToPNG()
        {
            PngBuilder png = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    png.SetPixel(new Pixel(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a), false), x, height - 1 - y);
                }
            return png.Save();
        }

        static byte Byte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

        // Lays the textures out left to right in rows, bottom row first, in the smallest
        // power-of-two square that holds them; this texture becomes that atlas.
        public Rect[] PackTextures(Texture2D[] textures, int padding)
        {
            // There is no maximum atlas size here: the atlas doubles until everything fits. Unity
            // caps it, at 2048 unless told otherwise, and scales the textures down to fit.
            if (textures == null || textures.Length == 0) return new Rect[0];
            int size = 1;
            foreach (Texture2D t in textures)
                if (t != null) while (size < t.width || size < t.height) size *= 2;
            var at = new (int x, int y)[textures.Length];
            while (!Place(textures, padding, size, at)) size *= 2;
            Resize(size, size);
            var rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                if (t == null) continue;
                for (int y = 0; y < t.height; y++)
                    Array.Copy(t.pixels, y * t.width, pixels, (at[i].y + y) * size + at[i].x, t.width);
                rects[i] = new Rect((float)at[i].x / size, (float)at[i].y / size, (float)t.width / size, (float)t.height / size);
            }
            return rects;
        }

        static bool Place(Texture2D[] textures, int padding, int size, (int x, int y)[] at)
        {
            int x = 0, y = 0, rowHeight = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                if (textures[i] == null) continue;
                int w = textures[i].width, h = textures[i].height;
                if (x > 0 && x + w > size) { x = 0; y += rowHeight + padding; rowHeight = 0; }
                if (x + w > size || y + h > size) return false;
                at[i] = (x, y);
                x += w + padding;
                rowHeight = Math.Max(rowHeight, h);
            }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        // What a camera rendered into it: black here, as nothing renders.
        internal Color[] pixels;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[Math.Max(0, width * height)];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.black;
        }

        public static RenderTexture active { get; set; }
        public bool useMipMap { get; set; }
    }

    public class Sprite : Object { }

    public class MovieTexture : Texture
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Camera : Behaviour
    {
        const float NearClip = 0.3f;
        internal Shader replacementShader;
        internal string replacementTag;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.cameras)
                    if (c.Running && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        // Nothing is drawn here: the target texture keeps what it holds.
        public void Render() { }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            replacementShader = shader;
            this.replacementTag = replacementTag;
        }

        public void ResetReplacementShader() { replacementShader = null; replacementTag = null; }

        // The view covers the target texture, or the screen when there is none.
        float PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        float PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        // Half the view's extent at distance 1 (perspective) or in world units (orthographic).
        Vector2 HalfExtent()
        {
            float half = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(half * PixelWidth / PixelHeight, half);
        }

        // The ray starts on the near plane and goes through the pixel.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector2 half = HalfExtent();
            float x = (position.x / PixelWidth * 2f - 1f) * half.x, y = (position.y / PixelHeight * 2f - 1f) * half.y;
            Quaternion rot = transform.rotation;
            if (orthographic) return new Ray(transform.position + rot * new Vector3(x, y, NearClip), rot * Vector3.forward);
            Vector3 dir = new Vector3(x, y, 1f);
            return new Ray(transform.position + rot * (dir * NearClip), rot * dir);
        }

        // x and y go from 0 to 1 across the view; z is the distance along the camera's forward.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtent();
            float depth = orthographic ? 1f : local.z;
            return new Vector3(0.5f + 0.5f * local.x / (depth * half.x), 0.5f + 0.5f * local.y / (depth * half.y), local.z);
        }
    }

    public enum LightShadows { None, Hard, Soft }
    public enum LightType { Spot, Directional, Point, Area }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
        public LightType type { get; set; } = LightType.Point;
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set
            {
                if (shared.Length == 0) shared = new Material[1];
                shared[0] = value;
            }
        }

        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set => shared = value == null ? new Material[0] : (Material[])value.Clone(); }

        // Reading material(s) gives this renderer its own copies of the shared materials, made once.
        public Material material
        {
            get
            {
                if (shared.Length == 0) return null;
                return shared[0] = Own(shared[0]);
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++) shared[i] = Own(shared[i]);
                return (Material[])shared.Clone();
            }
            set => sharedMaterials = value;
        }

        Material Own(Material m)
        {
            if (m == null || m.instanceOf == this) return m;
            return new Material(m) { name = m.name + " (Instance)", instanceOf = this };
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        Transform[] boneList = new Transform[0];

        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get => (Transform[])boneList.Clone(); set => boneList = value == null ? new Transform[0] : (Transform[])value.Clone(); }

        // The stand-in does not skin: the baked mesh is the shared mesh in its rest pose.
        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh != null) mesh.CopyFrom(sharedMesh);
            else mesh.Clear();
        }
    }

    public class MeshFilter : Component
    {
        Mesh shared;

        public Mesh sharedMesh { get => shared; set => shared = value; }

        // The first read gives this filter its own copy of the shared mesh (a new mesh if there is none).
        public Mesh mesh
        {
            get
            {
                if (shared != null && shared.instanceOf == this) return shared;
                Mesh copy = shared != null ? shared.Copy() : new Mesh();
                if (shared != null) copy.name = shared.name + " Instance";
                copy.instanceOf = this;
                return shared = copy;
            }
            set
            {
                shared = value;
                if (value != null) value.instanceOf = this;
            }
        }
    }

    public static class Graphics
    {
        internal static int drawCount;

        /// <summary>
        /// Only counts the call; nothing is drawn in this stub, unlike Unity, which queues the mesh
        /// for rendering in that frame.
        /// </summary>
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties, bool castShadows, bool receiveShadows)
            => drawCount++;

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties, bool castShadows, bool receiveShadows, bool useLightProbes)
            => drawCount++;
    }

    public enum ShadowQuality { Disable, HardOnly, All }
    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    public static class QualitySettings
    {
        public static ShadowQuality shadows { get; set; }
        public static ShadowResolution shadowResolution { get; set; }
        public static int shadowCascades { get; set; }
        public static float shadowDistance { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }

        static QualitySettings() => Reset();

        internal static void Reset()
        {
            // These are fixed values, whereas Unity takes them from the project's active quality
            // level.
            shadows = ShadowQuality.All; shadowResolution = ShadowResolution.High;
            shadowCascades = 4; shadowDistance = 150f; anisotropicFiltering = AnisotropicFiltering.Enable;
        }
    }

    public class Terrain : Behaviour
    {
        public float heightmapPixelError { get; set; } = 5f;
        public float treeBillboardDistance { get; set; } = 50f;
        public float detailObjectDistance { get; set; } = 80f;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// These draw nothing in this stub; in Unity they draw in the editor's Scene view when
        /// called from OnDrawGizmos.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
