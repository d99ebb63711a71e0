/*
 * Shifts this transform's local position by Offset in both Update and LateUpdate, optionally
 * starting each time from the position captured at Start.
 */
using UnityEngine;

public class BoneOffset : MonoBehaviour
{
    public Vector3 Offset;
    public bool KeepStartLocal;

    private Vector3 loc;

    private void Start()
    {
        loc = transform.localPosition;
    }

    private void Update()
    {
        if (KeepStartLocal)
        {
            transform.localPosition = loc;
        }
        var shifted = transform.localPosition;
        shifted += Offset;
        transform.localPosition = shifted;
    }

    /// <summary>
    /// Reapplies the offset after animation writes. Without KeepStartLocal, Offset is added twice
    /// per frame and accumulates.
    /// </summary>
    private void LateUpdate()
    {
        if (KeepStartLocal)
        {
            transform.localPosition = loc;
        }
        var shifted = transform.localPosition;
        shifted += Offset;
        transform.localPosition = shifted;
    }
}
