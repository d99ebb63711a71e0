// Stand-in for the Unity engine: UnityEngine.Object with Unity's null semantics, Instantiate,
// Destroy (at the end of the frame), DontDestroyOnLoad and FindObjectsOfType.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        // Set once the object is destroyed; read without locks, also from worker threads.
        internal volatile bool destroyed;
        string objectName = "";

        public string name { get => NameCore; set => NameCore = value; }
        internal virtual string NameCore { get => objectName; set => objectName = value ?? ""; }

        // A destroyed object, or a component that was never added to a GameObject, compares equal to null.
        internal virtual bool Alive => !destroyed;

        static bool IsNull(Object o) => (object)o == null || !o.Alive;

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && !Alive);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Cloner.Clone(original, tr => { tr.position = position; tr.rotation = rotation; });

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Engine.FindObjects(type);
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));

        // Called when the object is destroyed, after its messages.
        internal virtual void OnDestroyed() { }
    }
}
