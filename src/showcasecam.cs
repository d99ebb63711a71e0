using UnityEngine;

public class showcasecam : MonoBehaviour
{
    public Transform rotationPoint;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Orbits 20 degrees per second about world up, independent of frame rate.
        transform.RotateAround(rotationPoint.position, Vector3.up, 20 * Time.deltaTime);
    } 
}
