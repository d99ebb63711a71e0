// Stand-in for the Unity engine: the immediate-mode GUI. A label prints its text when it appears
// or changes; a button returns true once after the device clicks its label.
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize { get; set; }
    }

    public class GUISkin : Object
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        static readonly Dictionary<(object, int), string> shown = new Dictionary<(object, int), string>();
        static readonly HashSet<(object, int)> seen = new HashSet<(object, int)>();
        static readonly Dictionary<object, int> counters = new Dictionary<object, int>();
        static readonly HashSet<string> clicks = new HashSet<string>();
        static HashSet<string> textures = new HashSet<string>(), drawn = new HashSet<string>();

        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;

        internal static void Reset()
        {
            shown.Clear(); seen.Clear(); counters.Clear(); clicks.Clear(); textures.Clear(); drawn.Clear();
            skin = new GUISkin(); color = Color.white;
        }

        internal static void Click(string label) => clicks.Add(label);

        internal static void BeginFrame() { seen.Clear(); counters.Clear(); }

        internal static void EndFrame()
        {
            foreach (var key in new List<(object, int)>(shown.Keys))
                if (!seen.Contains(key)) shown.Remove(key);
            clicks.Clear();
            // A texture drawn over the screen is reported when it appears and when it goes.
            foreach (string t in drawn) if (!textures.Contains(t)) Engine.Print("[GUI] " + t + " shown");
            foreach (string t in textures) if (!drawn.Contains(t)) Engine.Print("[GUI] " + t + " hidden");
            (textures, drawn) = (drawn, textures);
            drawn.Clear();
        }

        internal static void Show(string text)
        {
            object owner = (object)Engine.Current ?? typeof(GUI);
            counters.TryGetValue(owner, out int n);
            counters[owner] = n + 1;
            var key = (owner, n);
            seen.Add(key);
            if (shown.TryGetValue(key, out string last) && last == text) return;
            shown[key] = text;
            Engine.Print("[GUI] " + text);
        }

        /// <summary>
        /// The rect is ignored and nothing is drawn; Unity draws the text inside position.
        /// </summary>
        public static void Label(Rect position, string text) => Show(text);

        /// <summary>
        /// The rect is ignored: only the first Button call with the clicked text in this frame
        /// returns true, while Unity tests the mouse against position.
        /// </summary>
        public static bool Button(Rect position, string text) => clicks.Remove(text);

        public static void DrawTexture(Rect position, Texture image) => drawn.Add(image && image.name != "" ? image.name : "texture");
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) => GUI.Show(text);
    }
}
