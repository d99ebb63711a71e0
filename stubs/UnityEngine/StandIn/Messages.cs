// Stand-in for the Unity engine: calls a script's messages by name, as Unity does, and logs the
// exceptions they throw without stopping the frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly HashSet<string> reported = new HashSet<string>();

        static MethodInfo Lookup(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
                    if (found != null) break;
                }
                methods[(type, name)] = found;
                return found;
            }
        }

        internal static Action<object> Find(MonoBehaviour target, string name)
        {
            target.messages ??= new Dictionary<string, Action<object>>();
            if (target.messages.TryGetValue(name, out Action<object> call)) return call;
            MethodInfo m = Lookup(target.GetType(), name);
            if (m != null)
            {
                if (m.GetParameters().Length == 0)
                {
                    var plain = (Action)Delegate.CreateDelegate(typeof(Action), target, m);
                    call = _ => plain();
                }
                else call = arg => m.Invoke(target, new[] { arg });
            }
            target.messages[name] = call;
            return call;
        }

        internal static void Run(MonoBehaviour target, string name, Action<object> call, object arg)
        {
            MonoBehaviour previous = Engine.Current;
            Engine.Current = target;
            try { call(arg); }
            catch (Exception e) { Report(target, name, e); }
            finally { Engine.Current = previous; }
        }

        // Logs an exception like Unity's console, once per script, message and kind of fault.
        internal static void Report(object where, string name, Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string site = FirstFrame(e);
            // Unity's console logs every exception that is thrown. This stub logs a given script
            // type, message, exception type and first outside frame only once, and drops the
            // repeats until Clear empties the set.
            string key = where.GetType().Name + "." + name + ":" + e.GetType().Name + ":" + site;
            lock (reported)
                if (!reported.Add(key)) return;
            UnityEngine.Debug.LogError(e.GetType().Name + ": " + e.Message + " (in " + where.GetType().Name + "." + name + site + ")");
        }

        static string FirstFrame(Exception e)
        {
            var frames = new System.Diagnostics.StackTrace(e, true).GetFrames();
            foreach (var f in frames)
            {
                string file = f.GetFileName();
                if (file != null && f.GetMethod()?.DeclaringType?.Assembly != typeof(Messages).Assembly) return " at " + System.IO.Path.GetFileName(file) + ":" + f.GetFileLineNumber();
            }
            return "";
        }

        internal static void Clear()
        {
            lock (reported) reported.Clear();
        }
    }
}
