/*
 * Moves a lava head downhill over ground colliders and leaves a trail of settling segments. Start
 * raycasts down from 100 units above to find the ground height and normal. Each frame the head
 * turns toward movedr, moves along its negative up axis and eases its height toward the ground
 * plus GroundHeight. Each time it has travelled more than FlowAddDistance since the last segment,
 * it measures the drop, updates its slowdown and speed factors, resamples the ground normal and
 * spawns a LavaBranch at LavRef. It destroys itself after StopTime seconds of being either nearly
 * flat or circling.
 */
using UnityEngine;

public class LavaFlow : MonoBehaviour {

    public float GroundHeight;

    public LayerMask GroundLayers;

    RaycastHit hit;

    public GameObject LavaBranch;

    public Transform LavRef;

    public Vector3 movedr;

    public float FlowMoveSpeed = 1;

    public float FlowAddDistance = 1;

    float heightgoal;

    Vector3 lastpos;

    public Vector3 hnorm;

    float lasty;

    float gravmlt = 1;

    public float TrailerLife = 50;

    public float MinSlowStop = 0.05f;

    public float StopTime = 4;

    Vector3 lastground;

    float slw;

    float stimer;

    float circle;

    bool goingincircle;

    Vector3 back;

    // Use this for initialization
    void Start () {

        Vector3 ps = transform.position;
        ps.y += 100;

        Physics.Raycast(ps, Vector3.down, out hit, 2000, GroundLayers);

        movedr = hit.normal;

        hnorm = hit.normal;

        transform.rotation = Quaternion.LookRotation(hit.normal);

        heightgoal = hit.point.y + GroundHeight;

        lastpos = transform.position;

        lasty = transform.eulerAngles.z;

        slw = 1;

        back = transform.position;

	}

    // Update is called once per frame
    void Update() {

        float d = Vector3.Distance(transform.position, lastpos);

        // Circling is detected when the head stays within 6 × FlowAddDistance of the anchor for
        // more than 3 seconds. With a distance of 1, that means staying within 6 units. Leaving
        // that radius moves the anchor and clears the timer.
        if(Vector3.Distance(transform.position, back) < FlowAddDistance * 6)
        {
            circle += Time.deltaTime;

            if(circle > 3)
            {
                goingincircle = true;
            }

        }
        else
        {
            back = transform.position;

            circle = 0;

            goingincircle = false;
        }

        // Either condition keeps the timer running. Any frame with neither condition resets it.
        if (slw < MinSlowStop || goingincircle)
        {
            stimer += Time.deltaTime;

            if (stimer >= StopTime)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            stimer = 0;
        }

        Vector3 ps = transform.position;
        ps.y += 100;
        // Probes ahead of the head by 1.2 × FlowAddDistance, so the height target leads the
        // motion.
        ps -= transform.up * FlowAddDistance * 1.2f;

        Physics.Raycast(ps, Vector3.down, out hit, 2000, GroundLayers);

        Quaternion rot = Quaternion.LookRotation(movedr);

        float h = gravmlt;

        lasty = transform.eulerAngles.y;

        // The turn rate scales with gravmlt: the Lerp factor is 12 × gravmlt per second.
        transform.rotation = Quaternion.Lerp(transform.rotation, rot, Time.deltaTime * (12 * h));

        float df = transform.eulerAngles.y - lasty;

        // Steeper descents move faster. At the minimum gravmlt of 0.2, the speed is about 0.32 ×
        // FlowMoveSpeed, because 0.2^0.7 ≈ 0.32.
        float flow = FlowMoveSpeed * Mathf.Pow(h, 0.7f);

        // The heading drifts toward the sampled ground normal at a rate of 2 per second.
        movedr = Vector3.Lerp(movedr, hnorm, Time.deltaTime*2);

        transform.position -= transform.up * flow * Time.deltaTime;

        Vector3 ps2 = transform.position;

        // The height eases toward the ground rather than snapping, smoothing steps in the terrain.
        heightgoal = Mathf.Lerp(heightgoal, hit.point.y + GroundHeight, Time.deltaTime * FlowMoveSpeed);

        ps2.y = heightgoal;

        transform.position = ps2;

        if (d > FlowAddDistance)
        {

            // Drop divided by distance, clamped to 0..1. With FlowAddDistance 1, a 0.5 drop gives
            // 0.5, and level or rising ground gives 0, which starts the stop timer.
            slw = Mathf.Min(1, Mathf.Max(0, (lastpos.y - transform.position.y) / FlowAddDistance));

            // The same ratio with a floor of 0.2, so the head never stops moving entirely.
            gravmlt = Mathf.Min(1, Mathf.Max(0.2f, (lastpos.y - transform.position.y) / FlowAddDistance));

            hnorm = hit.normal;

            GameObject lav = Instantiate(LavaBranch, LavRef.position, LavRef.rotation);

            LavaSettle settle = (LavaSettle)lav.transform.GetComponent("LavaSettle");

            float rh = gravmlt + 0.1f;

            settle.groundnorm = hit.normal;

            // Each segment lives for TrailerLife seconds.
            settle.DestroyTime = TrailerLife;

            settle.ScaleSpeed = 0.6f;

            // Restarts distance measurement from here for the next segment.
            lastpos = transform.position;

        }

    }

}
