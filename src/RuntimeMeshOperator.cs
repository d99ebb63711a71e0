/*
 * Gathers scene objects by tag and/or by layer, then passes each object's mesh to a MeshAdapter
 * that performs the chosen operation. Operate resets the ThreadManager and starts an instance with
 * rmrThread threads before collecting objects. BatchOperate converts each MeshFilter's shared mesh
 * to mesh data, attaches a new disabled adapter to the object, and calls its Build with the
 * operation settings. Each call adds further adapters to the objects it processes.
 */
using UnityEngine;
using System.Collections.Generic;

public class RuntimeMeshOperator : MonoBehaviour
{
    public static void Operate(bool newMesh, int operationType, bool optimizedMemory, bool fast, bool color, bool destroyScripts,
        float level, int targetVertexCount, bool processObjectsByTag = false, string rmrTag = @"RuntimeMeshOperator",
        bool processObjectsByLayer = false, int rmrLayer = 0, bool processObjectsThread = false, int rmrThread = 4)

    {
        // Raises level by one before passing it on, so a selected level of 0 arrives as 1 and a
        // factor of 0.2 as 1.2.
        level = ++level;
        List<GameObject> obejctsToBeReduced = new List<GameObject>();
        ThreadManager.ResetInstance();
        ThreadManager.GetInstance(rmrThread).StartAll();
        // Tag and layer selection are additive; an object matching both is added once.
        if (processObjectsByTag && rmrTag != null)
        {
            obejctsToBeReduced.AddRange(GameObject.FindGameObjectsWithTag(rmrTag));
        }
        if (processObjectsByLayer)
        {
            // FindObjectsOfType leaves out inactive objects, and the Contains check is a linear
            // search of the list for each object.
            GameObject[] objs = GameObject.FindObjectsOfType<GameObject>();

            for (int i = 0, count = objs.Length; i < count; ++i)
            {
                GameObject go = objs[i];
                if (go.layer == rmrLayer && !obejctsToBeReduced.Contains(go))
                {
                    obejctsToBeReduced.Add(go);
                }
            }
        }
        BatchOperate(obejctsToBeReduced.ToArray(), newMesh, optimizedMemory, operationType, destroyScripts, color, level, fast, targetVertexCount);
    }
    private static void BatchOperate(GameObject[] obejctsToBeReduced, bool newMesh, bool optimizedMemory, int operationType, bool destroyScripts,
        bool color, float level, bool rmrFast, int targetVertexCount)

    {
       
        int obejctsToBeReducedArrayCount = obejctsToBeReduced.Length;
        // An empty selection logs a warning and returns before any adapter is added.
        if (obejctsToBeReduced == null || obejctsToBeReducedArrayCount == 0)
        {
            Debug.LogWarning("Runtime Mesh Reducer warning: no objects found to be combined.");
            return;
        }
        MeshFilter smesh;
        Mesh curMesh = null;
        for (int i = 0; i < obejctsToBeReducedArrayCount; i++)
        {
            GameObject obj = obejctsToBeReduced[i];
            smesh = obj.GetComponent<MeshFilter>();
            // Objects without a MeshFilter are skipped without a warning.
            if (smesh == null)
            {
                continue;
            }
            // A MeshFilter without a mesh has no vertices either.
            if (smesh.sharedMesh == null || smesh.sharedMesh.vertexCount == 0)
            {
                Debug.LogWarning("Since object does not have vertices it will not be reduced. Skipping gameobject with name " + obejctsToBeReduced[i].name);
                continue;
            }
            curMesh = smesh.sharedMesh;
            CagLib.MeshData meshData = null;
            // A new disabled MeshAdapter is added to the object on every call, before the
            // conversion runs.
            MeshAdapter adapter = obj.AddComponent<MeshAdapter>();
            adapter.enabled = false;
            MeshUtils.ToMeshData(curMesh, out meshData, color);

            if (meshData == null)
            {
                Debug.LogWarning("mesh to meshdata covnersion has been failed ");
                continue;
            }
            adapter.meshData = meshData;
            adapter.Build(newMesh, operationType, optimizedMemory, level, destroyScripts, rmrFast, targetVertexCount);
            curMesh = null;
        }
        // Logged after the loop, once Build has been called for each object that produced mesh
        // data.
        Debug.Log("All operations have been started");

    }
}
