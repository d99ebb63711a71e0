// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (messages, Invoke).
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        internal void Attach(GameObject go) => owner = go;

        internal override bool Alive => !destroyed && owner != null;
        internal override string NameCore { get => owner != null ? owner.name : base.NameCore; set { if (owner != null) owner.name = value; else base.NameCore = value; } }

        public GameObject gameObject => owner;
        public Transform transform => owner?.transformRef;
        public string tag { get => owner.tag; set => owner.tag = value; }

        public T GetComponent<T>()
        {
            foreach (Component c in owner.components)
                if (c is T t && !c.destroyed) return t;
            return default;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in owner.components)
                for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                    if (t.Name == type && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            foreach (Transform t in owner.transformRef.Descendants(true))
                foreach (Component c in t.gameObject.components)
                    if (c is T x && !c.destroyed) found.Add(x);
            return found.ToArray();
        }

        // True while the component takes part in the frame: its object is active and, for a
        // Behaviour, it is enabled.
        internal virtual bool Running => owner != null && !destroyed && owner.activeInHierarchy;
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (owner != null && !owner.isAsset && owner.activeInHierarchy) Engine.EnabledChanged(this, value);
            }
        }

        internal override bool Running => isEnabled && base.Running;

        // Called when the behaviour starts to run (enabled on an active object).
        internal virtual void OnShown() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal Dictionary<string, Action<object>> messages;

        public void Invoke(string methodName, float time) => Engine.QueueInvoke(this, methodName, time);

        // Calls a message by name, private ones too; an exception is logged and the frame goes on.
        internal bool Send(string message, object arg = null)
        {
            Action<object> call = Messages.Find(this, message);
            if (call == null) return false;
            Messages.Run(this, message, call, arg);
            return true;
        }
    }
}
