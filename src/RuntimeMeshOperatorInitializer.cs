/*
 * On Awake, initialises the pools, resets the ThreadManager and starts an instance with
 * ThreadCount threads.
 */
using UnityEngine;

public class RuntimeMeshOperatorInitializer : MonoBehaviour
{
    [SerializeField]
    public int ThreadCount = 4;

    private void Awake()
    {
        CagLib.Pools.Init();
        ThreadManager.ResetInstance();
        ThreadManager.GetInstance(ThreadCount).StartAll();
    }
}
