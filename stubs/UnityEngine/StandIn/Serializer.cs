// Stand-in for the Unity engine's serializer: which fields Unity serializes, the non-null defaults
// it gives them, and the deep copy that Instantiate makes of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    internal static class Serializer
    {
        /// <summary>
        /// Nesting stops past this depth of 7, whereas Unity's own serializer allows 10 levels
        /// before it stops.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Public or [SerializeField] instance fields, base classes included, as Unity serializes them.
        internal static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Serializer).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (Serializable(f.FieldType)) list.Add(f);
                    }
                return fieldCache[type] = list.ToArray();
            }
        }

        static bool IsCustom(Type t) => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !t.IsArray && !t.IsGenericType
            && (t.IsClass || (t.IsValueType && t.Assembly != typeof(Serializer).Assembly))
            && (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
            && t.Assembly != typeof(object).Assembly && !typeof(UnityEngine.Object).IsAssignableFrom(t);

        static bool Element(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string)
            || typeof(UnityEngine.Object).IsAssignableFrom(t) || IsCustom(t)
            || (t.IsValueType && t.Assembly == typeof(Serializer).Assembly);

        internal static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            return Element(t) || t == typeof(AnimationCurve);
        }

        // Gives null strings, collections and [Serializable] class fields the empty values Unity's
        // serializer gives them, recursively.
        internal static void FillDefaults(object target, int depth = 0)
        {
            if (depth > MaxDepth) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                object value = f.GetValue(target);
                Type t = f.FieldType;
                if (value == null)
                {
                    if (t == typeof(string)) value = "";
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType) value = Activator.CreateInstance(t);
                    else if (IsCustom(t) && t.IsClass && depth < MaxDepth && t.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(t);
                    else continue;
                    f.SetValue(target, value);
                }
                if (IsCustom(t) && t.IsClass) FillDefaults(value, depth + 1);
                else if (value is IList list && !(value is string))
                {
                    Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    if (IsCustom(e))
                        for (int i = 0; i < list.Count; i++)
                        {
                            object item = list[i];
                            if (item == null && e.IsClass && e.GetConstructor(Type.EmptyTypes) != null) list[i] = item = Activator.CreateInstance(e);
                            if (item != null && e.IsClass) FillDefaults(item, depth + 1);
                        }
                }
            }
        }

        // Copies the serialized fields of one object onto another of the same type; references to
        // engine objects found in the map point at their clones.
        internal static void CopyFields(object from, object to, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, 0));
        }

        static object Copy(object value, Type declared, Dictionary<UnityEngine.Object, UnityEngine.Object> map, int depth)
        {
            if (value == null) return null;
            if (value is UnityEngine.Object o) return map.TryGetValue(o, out UnityEngine.Object clone) ? clone : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (value is Array array)
            {
                Type e = t.GetElementType();
                Array copy = Array.CreateInstance(e, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), e, map, depth), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                Type e = t.GetGenericArguments()[0];
                foreach (object item in list) copy.Add(Copy(item, e, map, depth));
                return copy;
            }
            // The clone keeps the very same AnimationCurve instance as the source, whereas Unity's
            // Instantiate gives the clone its own copy of each serialized curve.
            if (value is AnimationCurve) return value;
            if (IsCustom(t))
            {
                if (depth >= MaxDepth) return null;
                object copy = t.IsValueType ? value : Activator.CreateInstance(t, true);
                foreach (FieldInfo f in Fields(t))
                    f.SetValue(copy, Copy(f.GetValue(value), f.FieldType, map, depth + 1));
                return copy;
            }
            return value;
        }
    }
}
