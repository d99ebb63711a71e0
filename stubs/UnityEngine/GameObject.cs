// Stand-in for the Unity engine: GameObject with its components, tag, layer and active state.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool active = true;
        // A prefab or other asset: never receives messages and is not found by the Find functions.
        internal bool isAsset;
        internal bool keepOnLoad;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            isAsset = Engine.BuildingAssets;
            transformRef = new Transform();
            transformRef.Attach(this);
            components.Add(transformRef);
            if (!isAsset) Engine.Register(this);
        }

        public GameObject gameObject => this;
        public Transform transform => transformRef;
        public string tag { get => tagName; set => tagName = value ?? "Untagged"; }
        /// <summary>
        /// Any int is stored; Unity accepts only layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformRef; t != null; t = t.parentRef)
                    if (!t.gameObject.active) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.ActivationChanged(this, now);
        }

        public void SetActiveRecursively(bool state)
        {
            foreach (Transform t in transformRef.Descendants()) t.gameObject.SetActive(state);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(UI.UIBehaviour).IsAssignableFrom(type)) transformRef.MakeRect();
            var c = (Component)Activator.CreateInstance(type, true);
            Serializer.FillDefaults(c);
            c.Attach(this);
            components.Add(c);
            if (!isAsset) Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => transformRef.GetComponent<T>();
        public Component GetComponent(string type) => transformRef.GetComponent(type);
        public T[] GetComponentsInChildren<T>() => transformRef.GetComponentsInChildren<T>();

        /// <summary>
        /// Any string works as a tag, and one that no live, active object carries gives null; Unity
        /// throws a UnityException when the tag is not defined in the Tag Manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.LiveObjects())
                if (go.tagName == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var found = new List<GameObject>();
            foreach (GameObject go in Engine.LiveObjects())
                if (go.tagName == tag && go.activeInHierarchy) found.Add(go);
            return found.ToArray();
        }

        internal override void OnDestroyed()
        {
            foreach (Component c in components) c.destroyed = true;
        }
    }
}
