/*
 * Empty behaviour: Start and Update are defined but do nothing.
 */
using UnityEngine;

public class CombineSkinned : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
