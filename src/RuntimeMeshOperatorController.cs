/*
 * Holds the inspector settings for mesh operations and exposes the most recently awakened
 * controller through a static instance. Operate forwards these settings to
 * RuntimeMeshOperator.Operate. Start initialises the decimator, and quitting resets the thread
 * manager and frees both pools.
 */
using UnityEngine;

public class RuntimeMeshOperatorController : MonoBehaviour
{
    public bool processObjectsThread = false;
    public bool processObjectsByLayer = false;
    public bool processObjectsByTag = false;
    public string rmrTag = "RuntimeMeshOperator";
    public int rmrThread = 4;
    public bool rmrNewMesh = false;
    public bool optimizedMemory = false;
    public int rmrLayer = 0;
    public bool rmrColor = false;
    public bool rmrFast = false;
    public int selectedLevel = 0;
    public int selectedOperation = 0;
    public bool destroyGeneratedScripts = false;
    public int rmrTargetVertexCt = -1;
    public bool processByFactor = false;
    public bool processByTarget = false;
    public float rmrFactor = 0.2f;


    public static RuntimeMeshOperatorController instance { get; set; }

    protected void Awake()
    {
        instance = this;
    }


    private void Start()
    {
        CagLib.Decimator.init();
    }

    public void Operate()
    {
        // The level is the integer selectedLevel unless processByFactor substitutes rmrFactor, so
        // with a selectedLevel of 2 and a factor of 0.2 the value sent is 0.2.
        float operationLvl = selectedLevel;
        if (processByFactor)
        {
            operationLvl = rmrFactor;
        }
        RuntimeMeshOperator.Operate(rmrNewMesh, selectedOperation, optimizedMemory, rmrFast, rmrColor, destroyGeneratedScripts,
            operationLvl, rmrTargetVertexCt, processObjectsByTag, rmrTag, processObjectsByLayer, rmrLayer , processObjectsThread, rmrThread);
    }
    void OnApplicationQuit()
    {
        ThreadManager.ResetInstance();
        CagLib.Pools.free();
        CagLib.Pools2.free();
    }


}
