/*
 * Spawns the catlast prefab from Resources at a fixed position and keeps its MeshFilter. An
 * on-screen button runs the controller's Operate. A coroutine repeatedly raises the controller's
 * rmrFactor, logs the vertex count and reruns Operate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class RuntimeMeshOperatorDemoAging : MonoBehaviour
{
    public MeshFilter catMesh;
    [SerializeField]
    public float iterationInterval = 3.0f;
    [SerializeField]
    public float iterationThereshold = 1.0f;
    [SerializeField]
    public int TargetVertexCount = 1;
    void Start()
    {
        GameObject gb = Instantiate(Resources.Load("Prefabs/catlast") as GameObject);
        gb.transform.position = new Vector3(-299f, 1f, 1.3f);
        catMesh = gb.GetComponent<MeshFilter>();
    }
    void OnGUI()
    {
        if (GUI.Button(new Rect(25, 25, 200, 30), "Operate Mesh!")){
            Debug.Log("siekcem");
            RuntimeMeshOperatorController.instance.Operate();
        }
    }
    IEnumerator TargetVertexCountRoutine()
    {
        while (true)
        {
            // With the defaults, rmrFactor goes 0.2, 1.2, 2.2 and so on, and it only matters when
            // processByFactor is set.
            RuntimeMeshOperatorController.instance.rmrFactor+=iterationThereshold;
            // MeshFilter.mesh creates an instance copy of the mesh the first time it is read.
            Debug.Log(catMesh.mesh.vertexCount);
            RuntimeMeshOperatorController.instance.Operate();
            yield return new WaitForSeconds(iterationInterval);
        }
    }
    void ReduceMeshes()
    {
        RuntimeMeshOperatorController.instance.Operate();
    }


}
