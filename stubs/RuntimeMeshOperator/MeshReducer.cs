// Stand-in for the runtime mesh-reducer asset behind RuntimeMeshOperator*.cs (ThreadManager,
// MeshUtils, MeshAdapter and its CagLib core). Mesh reduction itself is left out: the reducer
// hands every mesh back whole, at once, so ThreadManager, the decimator and the pools have nothing
// to do and no worker threads are started.
using UnityEngine;

/// <summary>The reducer's worker set: a singleton, with no workers here.</summary>
public class ThreadManager
{
    static ThreadManager instance;

    /// <summary>Drops the current worker set, if any.</summary>
    public static void ResetInstance() => instance = null;

    /// <summary>The worker set, created if there is none (the worker count is not used here).</summary>
    public static ThreadManager GetInstance(int threadCount) => instance ?? (instance = new ThreadManager());

    public void StartAll() { }
}

public static class MeshUtils
{
    /// <summary>Copies the mesh into reducer data (colours only when asked); data is null for a
    /// missing or empty mesh.</summary>
    public static void ToMeshData(Mesh mesh, out CagLib.MeshData data, bool color)
    {
        data = null;
        if (mesh == null || mesh.vertexCount == 0) return;
        data = new CagLib.MeshData
        {
            vertices = mesh.vertices,
            normals = mesh.normals,
            uv = mesh.uv,
            triangles = new int[mesh.subMeshCount][],
            colors = color ? mesh.colors : null,
        };
        for (int i = 0; i < data.triangles.Length; i++) data.triangles[i] = mesh.GetTriangles(i);
    }
}

/// <summary>Reduces one object's mesh from meshData.</summary>
public class MeshAdapter : MonoBehaviour
{
    public CagLib.MeshData meshData;

    /// <summary>Writes meshData back into the object's mesh (a new mesh when newMesh), unreduced,
    /// then removes this script when destroyScripts.</summary>
    public void Build(bool newMesh, int operationType, bool optimizedMemory, float level, bool destroyScripts, bool fast, int targetVertexCount)
    {
        MeshFilter filter = GetComponent<MeshFilter>();
        if (meshData != null && filter != null)
        {
            Mesh mesh = newMesh || filter.sharedMesh == null ? new Mesh() : filter.sharedMesh;
            if (mesh != filter.sharedMesh && filter.sharedMesh != null) mesh.name = filter.sharedMesh.name;
            mesh.Clear();
            mesh.vertices = meshData.vertices;
            mesh.normals = meshData.normals;
            mesh.uv = meshData.uv;
            if (meshData.colors != null) mesh.colors = meshData.colors;
            int[][] tris = meshData.triangles ?? new int[0][];
            mesh.subMeshCount = tris.Length;
            for (int i = 0; i < tris.Length; i++) mesh.SetTriangles(tris[i], i);
            mesh.RecalculateBounds();
            if (mesh != filter.sharedMesh) filter.mesh = mesh;
        }
        if (destroyScripts) Destroy(this);
    }
}

namespace CagLib
{
    /// <summary>A mesh as the reducer works on it; triangles hold one index list per sub-mesh.</summary>
    public class MeshData
    {
        public Vector3[] vertices;
        public Vector3[] normals;
        public Vector2[] uv;
        public int[][] triangles;
        public Color[] colors;
    }

    public static class Decimator
    {
        /// <summary>One-time set-up of the decimator.</summary>
        public static void init() { }
    }

    public static class Pools
    {
        public static void Init() { }
        public static void free() { }
    }

    public static class Pools2
    {
        public static void free() { }
    }
}
