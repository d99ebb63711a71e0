// Stand-in for the Unity engine: the frame loop, the object registry, the lifecycle messages,
// deferred Destroy and Invoke, and scene loading. Scenes are builders that the host registers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Component> pendingAwake = new List<Component>();
        static readonly List<(UnityEngine.Object obj, float due)> destroyQueue = new List<(UnityEngine.Object, float)>();
        static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly List<(string name, AsyncOperation op, bool additive)> loads = new List<(string, AsyncOperation, bool)>();
        static readonly List<string> additiveNow = new List<string>();
        static int deferDepth;
        static float fixedTime;

        internal static bool BuildingAssets;
        internal static MonoBehaviour Current;

        /// <summary>Every line the game printed (logs, UI texts, GUI labels), in order.</summary>
        public static readonly List<string> Output = new List<string>();

        /// <summary>Layer names for LayerMask.NameToLayer; the host adds the project's own.</summary>
        public static readonly Dictionary<string, int> Layers = new Dictionary<string, int>();

        /// <summary>Raised by Reset, so that library stand-ins stop their threads.</summary>
        public static event Action Resetting;

        /// <summary>Raised at the end of every frame, before the destroys: library stand-ins
        /// let the work their threads were given this frame finish, as the frames of a real
        /// machine give it time to.</summary>
        public static event Action FrameEnding;

        /// <summary>The editor's edit mode: Application.isPlaying is false and only the scripts
        /// marked [ExecuteInEditMode] receive messages.</summary>
        public static bool EditMode
        {
            get => !Application.isPlaying;
            set => Application.isPlaying = !value;
        }

        static bool Runs(MonoBehaviour mb) => Application.isPlaying
            || Attribute.IsDefined(mb.GetType(), typeof(ExecuteInEditMode), true);

        /// <summary>The name of the scene loaded last.</summary>
        public static string ActiveScene { get; private set; } = "";

        static Engine() => ResetLayers();

        static void ResetLayers()
        {
            Layers.Clear();
            Layers["Default"] = 0; Layers["TransparentFX"] = 1; Layers["Ignore Raycast"] = 2; Layers["Water"] = 4; Layers["UI"] = 5;
        }

        /// <summary>Drops every object, scene and static engine state.</summary>
        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject go in objects) { go.destroyed = true; go.OnDestroyed(); }
            objects.Clear(); scripts.Clear(); cameras.Clear(); colliders.Clear(); pendingAwake.Clear();
            destroyQueue.Clear(); invokes.Clear(); scenes.Clear(); sceneOrder.Clear(); loads.Clear(); additiveNow.Clear();
            deferDepth = 0; fixedTime = 0; BuildingAssets = false; Current = null; ActiveScene = "";
            lock (Output) Output.Clear();
            ResetLayers();
            Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); UnityEngine.Random.Reset();
            GUI.Reset(); Screen.lockCursor = false; Cursor.visible = true; Shader.Reset();
            Application.Reset(); Messages.Clear();
        }

        internal static void Print(string line)
        {
            lock (Output) Output.Add(line);
            Console.WriteLine(line);
        }

        public static void RegisterScene(string name, Action builder)
        {
            if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
            scenes[name] = builder;
        }

        /// <summary>Loads a registered scene at once, replacing the current one.</summary>
        public static void LoadScene(string name) => SwitchScene(name, false);

        /// <summary>Builds objects in code as a scene would hold them: Awake runs once all are built.</summary>
        public static void Build(Action builder) => DeferAwake(builder);

        /// <summary>A prefab: an object that lives outside the scene and only its clones run.</summary>
        public static GameObject Prefab(string name, Transform parent = null)
        {
            bool was = BuildingAssets;
            BuildingAssets = true;
            try
            {
                var go = new GameObject(name);
                if (parent != null) go.transform.SetParent(parent, false);
                return go;
            }
            finally { BuildingAssets = was; }
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            foreach (MonoBehaviour mb in scripts.ToArray())
                if (!mb.started && mb.awoken && mb.Running && Runs(mb)) { mb.started = true; mb.Send("Start"); }
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.InFixedStep(true);
                Physics.Step(Time.fixedDeltaTime);
                Each("FixedUpdate");
                Time.InFixedStep(false);
            }
            Each("Update");
            AudioSource.Tick();
            Animation.Tick();
            ParticleSystem.Tick();
            RunInvokes();
            Each("LateUpdate");
            Render();
            GUI.BeginFrame();
            Each("OnGUI");
            GUI.EndFrame();
            FrameEnding?.Invoke();
            RunDestroys();
            AdvanceLoads();
            Input.EndFrame();
            scripts.RemoveAll(s => s.destroyed);
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in scripts.ToArray())
                if (mb.started && mb.Running && Runs(mb)) mb.Send(message);
        }

        // Each camera that renders tells the scripts of objects with a renderer on, then every script.
        static void Render()
        {
            foreach (Camera cam in cameras.ToArray())
            {
                if (!cam.Running) continue;
                // Unity sends OnWillRenderObject only when the object is visible to that camera.
                // This stub makes no visibility test: every running camera sends it to each
                // started script whose object has an enabled Renderer. After that, OnRenderObject
                // goes to every started script once per camera.
                foreach (MonoBehaviour mb in scripts.ToArray())
                    if (mb.started && mb.Running && Runs(mb) && mb.GetComponent<Renderer>() is Renderer r && r.enabled) mb.Send("OnWillRenderObject");
                Each("OnRenderObject");
            }
        }

        // ---- registry and lifecycle ----

        internal static void Register(GameObject go) => objects.Add(go);

        internal static IEnumerable<GameObject> LiveObjects() => objects.ToArray();

        internal static List<UnityEngine.Object> FindObjects(Type type)
        {
            var found = new List<UnityEngine.Object>();
            foreach (GameObject go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed && (!(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            return found;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Camera cam) cameras.Add(cam);
            if (c is Collider col) colliders.Add(col);
            if (c is MonoBehaviour mb) scripts.Add(mb);
            if (deferDepth > 0) pendingAwake.Add(c);
            else Wake(c);
        }

        internal static void DeferAwake(Action build)
        {
            deferDepth++;
            try { build(); }
            finally
            {
                if (--deferDepth == 0)
                {
                    Component[] woken = pendingAwake.ToArray();
                    pendingAwake.Clear();
                    foreach (Component c in woken) Wake(c);
                }
            }
        }

        static void Wake(Component c)
        {
            if (c.destroyed || c.owner == null || !c.owner.activeInHierarchy) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken || !Runs(mb)) return;
                mb.awoken = true;
                // Scene data is never null once loaded, whatever the builder left unset.
                Serializer.FillDefaults(mb);
                mb.Send("Awake");
                if (mb.Running) mb.Send("OnEnable");
            }
            if (c is Behaviour b && b.Running) b.OnShown();
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset) return;
            foreach (Transform t in go.transform.Descendants(true))
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (nowActive)
                    {
                        if (c is MonoBehaviour mb && !mb.awoken)
                        {
                            if (deferDepth > 0) pendingAwake.Add(c); else Wake(c);
                        }
                        else if (c is Behaviour b && b.isEnabled) EnabledChanged(b, true);
                    }
                    else if (c is Behaviour b && b.isEnabled) EnabledChanged(b, false);
                }
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (b is MonoBehaviour mb)
            {
                if (mb.awoken && !mb.destroyed) mb.Send(value ? "OnEnable" : "OnDisable");
            }
            if (value) b.OnShown();
        }

        // ---- Destroy and Invoke ----

        internal static void QueueDestroy(UnityEngine.Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));

        static void RunDestroys()
        {
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                var (obj, due) = destroyQueue[i];
                if (due > Time.time + 1e-5f) continue;
                destroyQueue.RemoveAt(i--);
                if (obj) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (obj is GameObject go)
            {
                var tree = new List<Transform>(go.transform.Descendants());
                if (go.activeInHierarchy)
                    foreach (Transform t in go.transform.Descendants(true))
                        foreach (Component c in t.gameObject.components)
                            if (c is MonoBehaviour mb && mb.awoken && mb.isEnabled) mb.Send("OnDisable");
                foreach (Transform t in tree)
                    foreach (Component c in t.gameObject.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken) mb.Send("OnDestroy");
                go.transform.parentRef?.children.Remove(go.transform);
                go.transform.parentRef = null;
                foreach (Transform t in tree)
                {
                    t.gameObject.destroyed = true;
                    t.gameObject.OnDestroyed();
                    objects.Remove(t.gameObject);
                    foreach (Component c in t.gameObject.components) Unregister(c);
                }
            }
            else if (obj is Component c)
            {
                // Unity refuses to destroy a Transform and logs an error. This stub returns
                // without logging anything, and the component stays on its object.
                if (c is Transform) return;
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.Running) mb.Send("OnDisable");
                    mb.Send("OnDestroy");
                }
                c.owner?.components.Remove(c);
                c.destroyed = true;
                Unregister(c);
            }
            else
            {
                obj.destroyed = true;
                obj.OnDestroyed();
            }
        }

        static void Unregister(Component c)
        {
            if (c is Camera cam) cameras.Remove(cam);
            if (c is Collider col) colliders.Remove(col);
        }

        internal static void QueueInvoke(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, Time.time + delay));

        static void RunInvokes()
        {
            var due = invokes.FindAll(i => i.due <= Time.time + 1e-5f);
            invokes.RemoveAll(i => i.due <= Time.time + 1e-5f);
            foreach (var (target, method, _) in due)
                if (target && target.gameObject.activeInHierarchy) target.Send(method);
        }

        // ---- scenes ----

        internal static AsyncOperation LoadSceneAsync(string name, bool additive = false)
        {
            if (!scenes.ContainsKey(name))
            {
                UnityEngine.Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            loads.Add((name, op, additive));
            return op;
        }

        // Application.LoadLevelAdditive: unlike the async form, the scene is in by the next frame.
        internal static void LoadLevelAdditive(string name)
        {
            if (scenes.ContainsKey(name)) additiveNow.Add(name);
            else LoadSceneAsync(name);
        }

        // A load request moves its progress up to 0.9 over four frames, then the scene is switched.
        static void AdvanceLoads()
        {
            foreach (string scene in additiveNow.ToArray()) SwitchScene(scene, true);
            additiveNow.Clear();
            if (loads.Count == 0) return;
            var (name, op, additive) = loads[0];
            if (op.progress < 0.9f) { op.progress = Math.Min(0.9f, op.progress + 0.225f); return; }
            loads.RemoveAt(0);
            SwitchScene(name, additive);
            op.progress = 1;
            op.isDone = true;
        }

        static void SwitchScene(string name, bool additive)
        {
            if (!scenes.TryGetValue(name, out Action builder))
            {
                LoadSceneAsync(name);
                return;
            }
            if (!additive)
            {
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.parentRef == null && !go.keepOnLoad) DestroyNow(go);
                destroyQueue.RemoveAll(d => !d.obj);
                ActiveScene = name;
            }
            DeferAwake(builder);
            if (additive) return;
            int index = sceneOrder.IndexOf(name);
            foreach (MonoBehaviour mb in scripts.ToArray())
                if (mb.awoken && mb.Running) mb.Send("OnLevelWasLoaded", index);
        }
    }
}
