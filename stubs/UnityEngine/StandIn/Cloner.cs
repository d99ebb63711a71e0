// Stand-in for the Unity engine: Instantiate. It clones the object tree and its components'
// serialized fields, pointing references inside the tree at the clones, then wakes the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    /// <summary>
    /// Builds every copy with Engine.BuildingAssets set, while CloneTree fills a map from each
    /// original object, transform and component to its copy. The field-copying pass then looks
    /// references up in that map, so anything outside the tree stays shared. A mesh, a material or
    /// any other object that is neither a GameObject nor a Component goes to CloneAsset instead.
    /// </summary>
    internal static class Cloner
    {
        internal static T Clone<T>(T original, Action<Transform> place) where T : UnityEngine.Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return (T)CloneAsset(original);

            var map = new Dictionary<UnityEngine.Object, UnityEngine.Object>();
            bool wasBuilding = Engine.BuildingAssets;
            Engine.BuildingAssets = true;
            GameObject root;
            try { root = CloneTree(source, null, map); }
            finally { Engine.BuildingAssets = wasBuilding; }
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is MonoBehaviour) Serializer.CopyFields(pair.Key, pair.Value, map);
                if (pair.Key is Component c && !(c is Transform)) CopyEngineFields(c, (Component)pair.Value, map);
            }
            place?.Invoke(root.transform);
            // The clone joins the live world only now, so that its Awake sees every copied field.
            if (!wasBuilding)
            {
                Engine.DeferAwake(() =>
                {
                    foreach (Transform t in root.transform.Descendants())
                    {
                        t.gameObject.isAsset = false;
                        Engine.Register(t.gameObject);
                        foreach (Component c in t.gameObject.components) Engine.ComponentAdded(c);
                    }
                });
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = go;
            Transform src = source.transform;
            if (src is RectTransform r) { go.transform.MakeRect(); ((RectTransform)go.transform).sizeDelta = r.sizeDelta; }
            go.transform.CopyPose(src);
            if (parent != null) { go.transform.parentRef = parent; parent.children.Add(go.transform); }
            map[src] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                if (c is Behaviour b) ((Behaviour)copy).isEnabled = b.isEnabled;
                map[c] = copy;
            }
            foreach (Transform child in src.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        // Engine components (UI ones too) keep their state in private fields: all of them are copied.
        static void CopyEngineFields(Component from, Component to, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                if (t.Assembly == typeof(Cloner).Assembly)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) f.SetValue(to, Shallow(f.GetValue(from), map));
        }

        static object Shallow(object value, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            if (value is UnityEngine.Object o) return map.TryGetValue(o, out UnityEngine.Object c) ? c : o;
            if (value is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Shallow(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Shallow(item, map));
                return copy;
            }
            return value;
        }

        static UnityEngine.Object CloneAsset(UnityEngine.Object original)
        {
            if (original is Mesh mesh) return mesh.Copy();
            if (original is Material mat) return new Material(mat);
            var copy = (UnityEngine.Object)Activator.CreateInstance(original.GetType(), true);
            for (Type t = original.GetType(); t != typeof(UnityEngine.Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) f.SetValue(copy, f.GetValue(original));
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
