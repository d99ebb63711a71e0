// Stand-in for the Unity engine: Transform (hierarchy, local and world pose) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value.normalized; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentRef == null ? localPos : parentRef.TransformPoint(localPos);
            set => localPos = parentRef == null ? value : parentRef.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentRef == null ? localRot : parentRef.rotation * localRot;
            set => localRot = (parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value).normalized;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        /// <summary>
        /// Multiplies the scale of each level component by component and ignores rotation, so under
        /// a rotated parent with non-uniform scale it gives other values than Unity, which derives
        /// lossyScale from the full world matrix; TransformPoint and InverseTransformPoint below
        /// build on it.
        /// </summary>
        public Vector3 lossyScale => parentRef == null ? localScl : Vector3.Scale(parentRef.lossyScale, localScl);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPos, localRot, localScl);
                return parentRef == null ? local : parentRef.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Transform parent
        {
            get => parentRef;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentRef != null) t = t.parentRef;
                return t;
            }
        }

        public int childCount => children.Count;

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentRef) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = owner.activeInHierarchy;
            parentRef?.children.Remove(this);
            parentRef = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                if (newParent != null)
                {
                    Vector3 ps = newParent.lossyScale;
                    localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                }
                else localScl = scale;
            }
            if (newParent != null && newParent.owner.isAsset) MarkAsset();
            bool nowActive = owner.activeInHierarchy;
            if (wasActive != nowActive) StandIn.Engine.ActivationChanged(owner, nowActive);
        }

        void MarkAsset()
        {
            foreach (Transform t in Descendants()) t.owner.isAsset = true;
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public Vector3 InverseTransformVector(Vector3 v) => InverseTransformPoint(position + v);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRot * Quaternion.Euler(eulers);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        // This transform and everything below it, depth first; with activeOnly, inactive
        // descendants and what lies below them are left out.
        internal IEnumerable<Transform> Descendants(bool activeOnly = false)
        {
            yield return this;
            foreach (Transform child in children.ToArray())
            {
                if (activeOnly && !child.owner.active) continue;
                foreach (Transform t in child.Descendants(activeOnly)) yield return t;
            }
        }

        // Turns this object's Transform into a RectTransform, as adding a UI component does.
        internal void MakeRect()
        {
            if (this is RectTransform) return;
            var rect = new RectTransform();
            rect.Attach(owner);
            rect.localPos = localPos; rect.localRot = localRot; rect.localScl = localScl;
            rect.parentRef = parentRef;
            if (parentRef != null) parentRef.children[parentRef.children.IndexOf(this)] = rect;
            foreach (Transform c in children) { c.parentRef = rect; rect.children.Add(c); }
            owner.components[0] = rect;
            owner.transformRef = rect;
            destroyed = true;
        }

        internal void CopyPose(Transform from)
        {
            localPos = from.localPos; localRot = from.localRot; localScl = from.localScl;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    }
}
