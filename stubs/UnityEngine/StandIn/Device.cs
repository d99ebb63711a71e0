// Stand-in for the Unity engine: the input and screen device. It reads text commands, one a
// line, and turns them into frames, key and mouse input, UI changes and button presses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace StandIn
{
    public static class Device
    {
        static readonly Dictionary<GameObject, (Vector3 at, string state)> watched = new Dictionary<GameObject, (Vector3, string)>();

        public const string Help =
            "frames N | key K | hold K | release K | mouse DX DY | mousepos X Y | axis NAME VALUE | " +
            "set OBJECT VALUE | gui LABEL | call OBJECT METHOD [ARGS] | inspect OBJECT [COMPONENT.]MEMBER [VALUE] | " +
            "watch OBJECT | show OBJECT | shader NAME | quit";

        static Device() => Engine.Resetting += watched.Clear;

        /// <summary>Runs the commands of the reader until it ends or says quit.</summary>
        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                try
                {
                    if (!Execute(line)) return;
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
                {
                    // A command the device cannot carry out is reported; the game goes on.
                    Engine.Print("Device: " + e.Message);
                }
            }
        }

        /// <summary>Runs one command; false when it is quit.</summary>
        public static bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest = w.Length > 1 ? line.Substring(line.IndexOf(' ')).Trim() : "";
            switch (w[0].ToLowerInvariant())
            {
                case "quit": return false;
                case "frames": Frames(int.Parse(w[1], CultureInfo.InvariantCulture)); break;
                case "key": Input.Schedule(Key(w[1]), true, 1); Input.Schedule(Key(w[1]), false, 2); break;
                case "hold": Input.Schedule(Key(w[1]), true, 1); break;
                case "release": Input.Schedule(Key(w[1]), false, 1); break;
                case "mouse": Input.ScheduleAxis("Mouse X", Num(w[1])); Input.ScheduleAxis("Mouse Y", Num(w[2])); break;
                case "mousepos": Input.mousePosition = new Vector3(Num(w[1]), Num(w[2]), 0); break;
                case "axis": Input.ScheduleAxis(rest.Substring(0, rest.LastIndexOf(' ')), Num(w[w.Length - 1])); break;
                case "set": Set(Find(w[1]), rest.Substring(w[1].Length).Trim()); break;
                case "gui": GUI.Click(rest); break;
                case "call": Call(Find(w[1]), w[2], w[3..]); break;
                case "inspect": Inspect(Find(w[1]), w[2], w.Length > 3 ? w[3] : null); break;
                case "watch": Watch(Find(w[1])); break;
                case "show": Show(Find(w[1])); break;
                case "shader": Engine.Print("[Shader] " + w[1] + " = " + Shown(Shader.Global(w[1]))); break;
                default: Engine.Print("Device: unknown command '" + w[0] + "'. Commands: " + Help); break;
            }
            return true;
        }

        static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static KeyCode Key(string name)
        {
            // A digit is the number key above the letters, not the enum value.
            if (!char.IsDigit(name[0]) && Enum.TryParse(name, true, out KeyCode k)) return k;
            KeyCode byName = Input.KeyByName(name);
            if (byName == KeyCode.None) throw new ArgumentException("no key named " + name);
            return byName;
        }

        /// <summary>Finds a live object by name, preferring an active one; underscores in the name
        /// stand for spaces (Main_Camera) when no object has it as written.</summary>
        public static GameObject Find(string name)
        {
            GameObject found = null;
            foreach (GameObject go in Engine.LiveObjects())
                if (go.name == name && (found == null || (!found.activeInHierarchy && go.activeInHierarchy))) found = go;
            if (found == null && name.Contains('_')) return Find(name.Replace('_', ' '));
            if (found == null) throw new ArgumentException("no object named " + name);
            return found;
        }

        /// <summary>Wires a UI control's change event to a handler, as a scene would.</summary>
        public static void Wire(Selectable control, Action handler) => control.onChange += handler;

        /// <summary>Sets a UI control the way a player's input would, firing its change event.</summary>
        public static void Set(GameObject target, string value)
        {
            if (target.GetComponent<Dropdown>() is Dropdown d) d.value = int.Parse(value, CultureInfo.InvariantCulture);
            else if (target.GetComponent<InputField>() is InputField f) f.text = value;
            else if (target.GetComponent<Toggle>() is Toggle t) t.isOn = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("on", StringComparison.OrdinalIgnoreCase);
            else if (target.GetComponent<Slider>() is Slider s) s.value = Num(value);
            else throw new ArgumentException(target.name + " holds no UI control");
        }

        /// <summary>Calls a public method of a component on the object, as a button or event would.</summary>
        public static void Call(GameObject target, string method, params string[] args)
        {
            foreach (Component c in target.components.ToArray())
            {
                MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                if (m == null || m.GetParameters().Length != args.Length) continue;
                var values = new object[args.Length];
                for (int i = 0; i < args.Length; i++)
                    values[i] = Convert.ChangeType(args[i], m.GetParameters()[i].ParameterType, CultureInfo.InvariantCulture);
                try { m.Invoke(m.IsStatic ? null : c, values); }
                catch (TargetInvocationException e) { Messages.Report(c, method, e); }
                return;
            }
            throw new ArgumentException(target.name + " has no public method " + method + " taking " + args.Length + " arguments");
        }

        /// <summary>Prints a public field or property of a component on the object, as the editor's
        /// inspector shows it; given a value, sets it first, as a tick or a typed number would.</summary>
        public static void Inspect(GameObject target, string member, string value = null)
        {
            int dot = member.IndexOf('.');
            string type = dot < 0 ? null : member.Substring(0, dot), name = member.Substring(dot + 1);
            foreach (Component c in target.components.ToArray())
            {
                if (type != null && c.GetType().Name != type) continue;
                FieldInfo f = c.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
                PropertyInfo p = f == null ? c.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance) : null;
                if (f == null && p == null) continue;
                Type valueType = f != null ? f.FieldType : p.PropertyType;
                if (value != null)
                {
                    object v = valueType.IsEnum ? Enum.Parse(valueType, value, true) : Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture);
                    if (f != null) f.SetValue(c, v); else p.SetValue(c, v);
                }
                Engine.Print("[" + target.name + "] " + c.GetType().Name + "." + name + " = " + Shown(f != null ? f.GetValue(c) : p.GetValue(c)));
                return;
            }
            throw new ArgumentException(target.name + " has no public member " + member);
        }

        // A mesh shows its counts, a texture its size, a dropdown option its text, a list its items (only
        // their number past four).
        static string Shown(object value)
        {
            if (value is Mesh mesh && mesh)
                return mesh.vertexCount + " vertices, " + mesh.triangles.Length / 3 + " triangles, " + mesh.subMeshCount + " sub-meshes";
            if (value is Texture texture && texture) return (texture.name + " " + texture.width + " x " + texture.height).Trim();
            if (value == null || (value is UnityEngine.Object o && !o)) return "None";
            if (value is UnityEngine.Object named) return named.name;
            if (value is Dropdown.OptionData option) return option.text;
            if (value is string || !(value is System.Collections.IEnumerable list)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            var items = new List<string>();
            foreach (object item in list) items.Add(Shown(item));
            return items.Count + " items" + (items.Count > 0 && items.Count <= 4 ? ": " + string.Join("; ", items) : "");
        }

        /// <summary>Prints the object's position whenever it has moved a unit or more, or has
        /// appeared or gone.</summary>
        public static void Watch(GameObject target)
        {
            watched[target] = (target.transform.position, State(target));
            Show(target);
        }

        // Whether the object is seen: inactive, or its renderer switched off.
        static string State(GameObject target) => !target.activeInHierarchy ? " (inactive)"
            : target.GetComponent<Renderer>() is Renderer r && !r.enabled ? " (hidden)" : "";

        static void Show(GameObject target) => Engine.Print("[" + target.name + "] at " + target.transform.position + State(target));

        /// <summary>Runs frames, printing the watched objects that moved, appeared or went.</summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Frame();
                foreach (GameObject go in new List<GameObject>(watched.Keys))
                {
                    if (!go) { watched.Remove(go); continue; }
                    var (at, state) = watched[go];
                    if (Vector3.Distance(go.transform.position, at) < 1 && State(go) == state) continue;
                    Watch(go);
                }
            }
        }
    }
}
