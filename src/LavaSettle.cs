/*
 * A lava trail segment that stretches along its z axis while sinking along groundnorm, then cools
 * and disappears. After 9 seconds it switches to its own material copy, whose "emis" value fades
 * to zero by 15 seconds. It then shares a static solid material. It is destroyed once DestroyTime
 * has passed. The first instance creates the two static materials: solid is a copy with emis 0,
 * and gen is the renderer's shared material with emis set to 0.75.
 */
using UnityEngine;

public class LavaSettle : MonoBehaviour {

    public float ScaleSpeed = 0.5f;

    float sc;

    public Vector3 groundnorm;

    float dtimer;

    Material mat;

    /// <summary>
    /// Shared by every segment and created only once, the first time an instance starts.
    /// </summary>
    public static Material solid;
    public static Material gen;

    bool done;

    public float DestroyTime = 10;

    // Use this for initialization
    void Start()
    {

        if(!solid)
        {
            solid = new Material(transform.GetComponent<Renderer>().sharedMaterial);
            solid.SetFloat("emis", 0);


            gen = transform.GetComponent<Renderer>().sharedMaterial;
            // Changes the shared material itself, so every renderer using it glows at 0.75.
            gen.SetFloat("emis", 0.75f);
        }

        sc = transform.localScale.y;

    }

    // Update is called once per frame
    void Update() {

        // Growth stops when z reaches 5 × the initial y scale. For example, y 0.2 stops at z 1.0.
        if (transform.localScale.z < sc*5)
        {
            Vector3 scale = transform.localScale;

            scale.z += ScaleSpeed * Time.deltaTime;

            transform.localScale = scale;

            // While growing, the segment sinks in proportion to ScaleSpeed. After that it sinks at
            // a fixed 0.045 per second.
            transform.position -= (groundnorm * 0.04f * ScaleSpeed) * Time.deltaTime;

        }
        else
        {
            transform.position -= (groundnorm * 0.045f) * Time.deltaTime;
        }

        dtimer += Time.deltaTime;

        if(!done)
        if(dtimer > 9)
        {

            // Replaces the shared glowing material with a per-instance copy, so fading this
            // segment does not dim the others.
            if (transform.GetComponent<Renderer>().sharedMaterial == gen)
            {
                NewMat();
            }

            // Glow is 1 - t/15. At 9 seconds it is 0.4, which becomes 0.68 emission. It reaches 0
            // at 15 seconds.
            float glow = Mathf.Max(0,1 - (dtimer / 15));

            if(glow > 0)
            {
                mat.SetFloat("emis", glow * 1.7f);
            }
            else if(transform.GetComponent<Renderer>().sharedMaterial != solid)
            {
                transform.GetComponent<Renderer>().sharedMaterial = solid;
                // After the switch to the solid material, the cooling block no longer runs.
                done = true;
            }

        }

        if (dtimer > DestroyTime)
        {
            Destroy(gameObject);
        }

    }

    void OnDestroy()
    {
        
    }

    void NewMat()
    {
        // Renderer.material already returns a per-renderer instance, and that instance is
        // duplicated again here.
        mat = transform.GetComponent<Renderer>().material;
        mat = new Material(mat);

        transform.GetComponent<Renderer>().material = mat;

    }

}
