// Stand-in for the Unity engine: Time, Input, Debug, PlayerPrefs, Application, Screen, Cursor,
// scene loading, yield instructions and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using StandIn;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    /// <summary>
    /// The constructor keeps neither bound; Unity's RangeAttribute stores them in its min and max
    /// fields, which the Inspector reads to draw a slider.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    /// <summary>
    /// An empty class here, with no keys and no Evaluate, unlike Unity's AnimationCurve.
    /// </summary>
    public class AnimationCurve { }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Time
    {
        internal const float FrameStep = 1f / 30f;
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static float scaledDelta;

        public static float timeScale { get; set; } = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        internal static void Reset()
        {
            timeScale = 1; deltaTime = unscaledDeltaTime = time = unscaledTime = scaledDelta = 0;
            frameCount = 0; fixedDeltaTime = 0.02f;
        }

        // Every frame lasts 1/30 s of game time, scaled by timeScale, so runs repeat.
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameStep;
            deltaTime = scaledDelta = FrameStep * timeScale;
            time += deltaTime;
            unscaledTime += FrameStep;
        }

        internal static void InFixedStep(bool inStep) => deltaTime = inStep ? fixedDeltaTime : scaledDelta;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<(int frame, KeyCode key, bool press)> keyEvents = new List<(int, KeyCode, bool)>();
        static readonly List<(int frame, string axis, float value)> axisEvents = new List<(int, string, float)>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKeyUp(string name) => up.Contains(KeyByName(name));
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
        /// <summary>
        /// A scheduled axis value lasts only for the frame it lands in and reads 0 after EndFrame;
        /// in Unity an axis follows the input for as long as it is held, smoothed for keys and
        /// buttons.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;

        // Unity's key names: "k", "space", "left shift", "mouse 0"...
        internal static KeyCode KeyByName(string name)
        {
            string n = name.Replace(" ", "");
            if (n.Length == 1 && char.IsDigit(n[0])) n = "Alpha" + n;
            // An unknown name gives KeyCode.None, so GetKeyUp(string) just returns false for it;
            // Unity throws an ArgumentException for a key name it does not know.
            return Enum.TryParse(n, true, out KeyCode k) ? k : KeyCode.None;
        }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); keyEvents.Clear(); axisEvents.Clear(); axes.Clear();
            mousePosition = Vector3.zero;
        }

        // Device input takes effect at the start of the frame it is meant for.
        internal static void Schedule(KeyCode key, bool press, int framesAhead) => keyEvents.Add((Time.frameCount + framesAhead, key, press));
        internal static void ScheduleAxis(string axis, float value) => axisEvents.Add((Time.frameCount + 1, axis, value));

        internal static void BeginFrame()
        {
            int frame = Time.frameCount;
            foreach (var e in keyEvents.FindAll(e => e.frame <= frame))
            {
                if (e.press && held.Add(e.key)) down.Add(e.key);
                if (!e.press && held.Remove(e.key)) up.Add(e.key);
            }
            keyEvents.RemoveAll(e => e.frame <= frame);
            foreach (var a in axisEvents.FindAll(a => a.frame <= frame)) axes[a.axis] = a.value;
            axisEvents.RemoveAll(a => a.frame <= frame);
        }

        internal static void EndFrame()
        {
            down.Clear(); up.Clear(); axes.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Engine.Print("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Engine.Print("Error: " + (message?.ToString() ?? "Null"));
        /// <summary>
        /// The draw calls do nothing here; Unity draws these lines in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    // Kept in a text file under GAME_DATA, one "type<TAB>key<TAB>value" line a key.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Path.Combine(Application.root, "PlayerPrefs.txt");

        internal static void Reset() => values = null;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return values;
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] p = line.Split('\t');
                    if (p.Length != 3) continue;
                    string key = Unescape(p[1]);
                    if (p[0] == "i") values[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
                    else if (p[0] == "f") values[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
                    else values[key] = Unescape(p[2]);
                }
                return values;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

        static string Unescape(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { i++; b.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]); }
                else b.Append(s[i]);
            }
            return b.ToString();
        }

        /// <summary>
        /// Every set rewrites the whole file at once; Unity holds changes in memory and writes them
        /// out on PlayerPrefs.Save or when the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = value;
            var b = new StringBuilder();
            foreach (var pair in values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string text = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture)
                    : pair.Value is int n ? n.ToString(CultureInfo.InvariantCulture) : Escape((string)pair.Value);
                b.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(text).Append('\n');
            }
            Directory.CreateDirectory(Application.root);
            File.WriteAllText(FilePath, b.ToString());
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
    }

    // Every path comes from the environment variable GAME_DATA (default: ./GameData).
    public static class Application
    {
        internal static string root;

        static Application() => Reset();

        internal static void Reset()
        {
            root = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") is string s && s.Length > 0 ? s : "GameData");
            isPlaying = true;
        }

        public static bool isPlaying { get; internal set; } = true;
        public static string dataPath => Path.Combine(root, "Data").Replace('\\', '/');
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static void LoadLevelAdditive(string name) => Engine.LoadLevelAdditive(name);
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720 here; Unity reports the current size of the game window or screen.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        static bool locked;

        // A locked cursor is hidden too.
        public static bool lockCursor
        {
            get => locked;
            set { locked = value; Cursor.visible = !value; }
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        internal static void Add(string path, Object asset) => assets[path] = asset;
        public static Object Load(string path) => assets.TryGetValue(path, out Object o) ? o : null;
        /// <summary>
        /// Nothing is unloaded, and the operation is already done when it is returned; Unity frees
        /// assets that nothing references and completes the operation over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { progress = 1, isDone = true };
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadSceneAsync(sceneName);
    }
}

namespace UnityEngine.Assertions
{
    // The scripts import the namespace but use nothing from it.
    public static class Assert { }
}
