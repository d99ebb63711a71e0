// Stand-in for the Unity engine's AssetBundle files. Unity's bundle format is not read: a bundle
// here is a text file that describes the one scene it carries (see the README), registered as a
// scene builder when the bundle loads. A file that is not such a description fails to load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    internal static class Bundles
    {
        // The bundle behind a "file:///" address, or null when it cannot be read or built.
        internal static AssetBundle Load(string url)
        {
            try
            {
                string[] lines = File.ReadAllLines(url.StartsWith("file:///") ? url.Substring(8) : url);
                string[] head = lines.Length > 0 ? lines[0].Trim().Split(' ', 2) : new string[0];
                if (head.Length < 2 || head[0] != "bundle") return null;
                Build(lines, true);
                Engine.RegisterScene(head[1], () => Build(lines, false));
                var bundle = new AssetBundle();
                bundle.scenePaths.Add(head[1]);
                return bundle;
            }
            catch (Exception) { return null; }
        }

        // Makes the scene's objects: as assets when only checking the description, live otherwise.
        static void Build(string[] lines, bool check)
        {
            bool was = Engine.BuildingAssets;
            Engine.BuildingAssets = check;
            try
            {
                var objects = new Dictionary<string, GameObject>();
                var assets = new Dictionary<string, UnityEngine.Object>();
                var sets = new List<(Component target, string member, string value)>();
                GameObject current = null;
                Component component = null;
                foreach (string raw in lines.Skip(1))
                {
                    string line = raw.Trim();
                    if (line.Length == 0 || line[0] == '#') continue;
                    if (line.StartsWith("object "))
                    {
                        string path = line.Substring(7).Trim();
                        int slash = path.LastIndexOf('/');
                        current = new GameObject(path.Substring(slash + 1));
                        if (slash >= 0) current.transform.SetParent(objects[path.Substring(0, slash)].transform, false);
                        objects.Add(path, current);
                        component = null;
                    }
                    else if (line.StartsWith("+ ")) component = current.AddComponent(TypeNamed(line.Substring(2).Trim()));
                    else
                    {
                        int eq = line.IndexOf(" = ");
                        if (eq < 0 || component == null) throw new FormatException(line);
                        sets.Add((component, line.Substring(0, eq).Trim(), line.Substring(eq + 3).Trim()));
                    }
                }
                foreach (var (target, member, value) in sets)
                    Set(target, member, t => Value(t, value, objects, assets));
            }
            finally { Engine.BuildingAssets = was; }
        }

        // A game script (global namespace) or an engine component.
        static Type TypeNamed(string name) => AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name))
            .First(t => t != null && typeof(Component).IsAssignableFrom(t));

        // Sets a member path such as "UnitStats.Health" or "Meshes.SkinnedMeshes[0].Skinned";
        // arrays and lists grow to the index, and classes met on the way are created.
        static void Set(object target, string path, Func<Type, object> value)
        {
            int dot = path.IndexOf('.'), open = path.IndexOf('[');
            string name = path.Substring(0, dot < 0 ? path.Length : dot), rest = dot < 0 ? null : path.Substring(dot + 1);
            int index = -1;
            if (open >= 0 && (dot < 0 || open < dot))
            {
                index = int.Parse(name.Substring(open + 1, name.Length - open - 2), CultureInfo.InvariantCulture);
                name = name.Substring(0, open);
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            FieldInfo f = target.GetType().GetField(name, flags);
            PropertyInfo p = f == null ? target.GetType().GetProperty(name, flags) : null;
            if (f == null && p == null) throw new FormatException("no member " + name);
            Type type = f != null ? f.FieldType : p.PropertyType;
            object held = f != null ? f.GetValue(target) : p.GetValue(target);
            if (index >= 0)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var list = new ArrayList((ICollection)held ?? new object[0]);
                while (list.Count <= index) list.Add(element.IsValueType ? Activator.CreateInstance(element) : null);
                list[index] = Inner(list[index], element, rest, value);
                held = type.IsArray ? list.ToArray(element) : Activator.CreateInstance(type, list.ToArray(element));
            }
            else held = Inner(held, type, rest, value);
            if (f != null) f.SetValue(target, held); else p.SetValue(target, held);
        }

        static object Inner(object held, Type type, string rest, Func<Type, object> value)
        {
            if (rest == null) return value(type);
            held = held ?? Activator.CreateInstance(type, true);
            Set(held, rest, value);
            return held;
        }

        // A value read by the member's type: numbers, true/false, enum names and text as written;
        // vectors and colours as numbers apart; an object or component by its path in the file; a
        // mesh, material or clip as a blank placeholder of that name.
        static object Value(Type type, string text, Dictionary<string, GameObject> objects, Dictionary<string, UnityEngine.Object> assets)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type.IsPrimitive) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            if (type.IsValueType)
                return Activator.CreateInstance(type, text.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Select(n => (object)float.Parse(n, CultureInfo.InvariantCulture)).ToArray());
            if (type == typeof(GameObject)) return objects[text];
            if (typeof(Component).IsAssignableFrom(type))
                return objects[text].GetComponent(type.Name) ?? throw new FormatException(text + " has no " + type.Name);
            string key = type.Name + ":" + text;
            if (!assets.TryGetValue(key, out UnityEngine.Object asset))
            {
                if (type == typeof(Mesh)) asset = new Mesh { name = text, vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, triangles = new[] { 0, 1, 2 } };
                else if (type == typeof(Material)) asset = new Material(Shader.Find("Standard")) { name = text };
                else if (type == typeof(AnimationClip)) asset = Assets.AnimationClip(text, 1);
                else if (type == typeof(AudioClip)) asset = Assets.AudioClip(text, 1);
                else throw new FormatException("no value of type " + type.Name);
                assets[key] = asset;
            }
            return asset;
        }
    }
}
