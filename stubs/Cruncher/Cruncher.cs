// Stand-in for the Cruncher mesh-reduction native plugin (the project's CruncherPluginManagerr copy):
// the plugin's interface with no native code behind it. Mesh reduction itself is left out, so a
// mesh handed in with AddMesh comes back whole from RetrieveMesh, whatever the adjustment asked for.
using System.Collections.Generic;
using UnityEngine;

public static class CruncherPluginManagerr
{
    static readonly List<CruncherIO> inputs = new List<CruncherIO>();

    /// <summary>Starts the plugin interface; always succeeds here.</summary>
    public static bool Startup(string path)
    {
        lock (inputs) inputs.Clear();
        return true;
    }

    /// <summary>Adds a mesh to the pipeline and returns its pipeline input id.</summary>
    public static int AddMesh(CruncherIO mesh, CruncherMeshConfiguration configuration)
    {
        lock (inputs)
        {
            inputs.Add(mesh);
            return inputs.Count - 1;
        }
    }

    /// <summary>Applies the adjustment to every added mesh: nothing is reduced here.</summary>
    public static bool AdjustMeshes(CruncherAdjustment adjustment) => true;

    /// <summary>The mesh data for a pipeline input id, unchanged; null for an unknown id. The two
    /// options (the game passes true, false) change nothing here.</summary>
    public static CruncherIO RetrieveMesh(int pipelineInputId, bool option1, bool option2)
    {
        lock (inputs)
            return pipelineInputId >= 0 && pipelineInputId < inputs.Count ? inputs[pipelineInputId] : null;
    }

    /// <summary>Shuts the interface down and forgets the added meshes.</summary>
    public static void Shutdown()
    {
        lock (inputs) inputs.Clear();
    }
}

/// <summary>Mesh data passed to and from the plugin.</summary>
public class CruncherIO
{
    public Vector3[] vertices;
    public int[] triangles;
    public Vector3[] normals;
    public Vector2[] uv0s;
    public int[][] subMeshTriangles;
    public BoneWeight[] boneWeights;
}

/// <summary>How the plugin prepares an added mesh.</summary>
public class CruncherMeshConfiguration
{
    public bool joinVertices;
    public bool joinNormals;
    public bool recalculateNormals;
    public bool removeTJunctions;
    public bool joinUvs;
}
