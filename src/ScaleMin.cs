/*
 * Each frame sets this rect's scale from its parent's lossy scale ratio. For example, a 2×1 parent
 * gives x 0.79 and y 0.395.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScaleMin : MonoBehaviour {

    public RectTransform ParTrans;

    public RectTransform MyTrans;

    public float rat;
    public float rat2;

    void Update()
    {

        rat = ParTrans.lossyScale.x / ParTrans.lossyScale.y;
        rat2 = ParTrans.lossyScale.y / ParTrans.lossyScale.x;

        MyTrans.localScale = new Vector3(0.79f * Mathf.Min(1, rat), 0.79f * Mathf.Min(1, rat2), 0.79f);


    }

}
