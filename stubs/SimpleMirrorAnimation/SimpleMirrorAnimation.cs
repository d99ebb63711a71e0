// Stand-in for the animation-mirroring package's SimpleMirrorAnimation: after animation has posed
// the transform, LateUpdate reflects its local pose (relative to the parent) across the YZ plane
// (x -> -x) or the XY plane (z -> -z).
using UnityEngine;

public class SimpleMirrorAnimation : MonoBehaviour
{
    public bool mirrorYZ;
    public bool mirrorXY;

    Vector3 sourcePosition, writtenPosition;
    Quaternion sourceRotation, writtenRotation;
    bool wrote;

    void LateUpdate()
    {
        Transform t = transform;
        // The current pose is the unmirrored source unless it is still the one written last frame,
        // i.e. nothing re-posed the transform since; so the mirror never applies twice.
        if (!wrote || t.localPosition != writtenPosition || t.localRotation != writtenRotation)
        {
            sourcePosition = t.localPosition;
            sourceRotation = t.localRotation;
        }

        Vector3 p = sourcePosition;
        Quaternion q = sourceRotation;
        // Reflecting with S = diag(-1,1,1) turns rotation R into S R S: the axis of a rotation is
        // mirrored as a pseudovector (-S axis), the angle kept, so (x,y,z,w) -> (x,-y,-z,w).
        if (mirrorYZ)
        {
            p.x = -p.x;
            q = new Quaternion(q.x, -q.y, -q.z, q.w);
        }
        // S = diag(1,1,-1): (x,y,z,w) -> (-x,-y,z,w).
        if (mirrorXY)
        {
            p.z = -p.z;
            q = new Quaternion(-q.x, -q.y, q.z, q.w);
        }

        t.localPosition = p;
        t.localRotation = q;
        writtenPosition = t.localPosition;
        writtenRotation = t.localRotation;
        wrote = true;
    }
}
