// Stand-in for Unity's message dispatch (Unity engine): calls Awake/Update/... and SendMessage targets by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_NoArg = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Named = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        // The parameterless method of that name, searched from the type up its bases.
        internal static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> map;
            if (!s_NoArg.TryGetValue(type, out map)) s_NoArg[type] = map = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (map.TryGetValue(name, out m)) return m;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (m != null && !m.IsGenericMethodDefinition) break;
                m = null;
            }
            map[name] = m;
            return m;
        }

        static MethodInfo[] FindAll(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> map;
            if (!s_Named.TryGetValue(type, out map)) s_Named[type] = map = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] ms;
            if (map.TryGetValue(name, out ms)) return ms;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
            map[name] = ms = list.ToArray();
            return ms;
        }

        internal static bool Has(Object target, string name) { return Find(target.GetType(), name) != null; }

        // Calls a parameterless message; an IEnumerator result runs as a coroutine, as Unity does.
        internal static void Call(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return;
            object r = Invoke(m, target, null);
            StartIfRoutine(target, r, name);
        }

        internal static void Call(Object target, MethodInfo m)
        {
            object r = Invoke(m, target, null);
            StartIfRoutine(target, r, m.Name);
        }

        static void StartIfRoutine(Object target, object r, string name)
        {
            IEnumerator e = r as IEnumerator;
            MonoBehaviour mb = target as MonoBehaviour;
            if (e != null && mb != null && mb.gameObject != null && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, e, name);
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        // SendMessage: a method of that name taking nothing, or one argument that fits the value.
        internal static bool Send(Object target, string name, object value)
        {
            MethodInfo best = null;
            foreach (MethodInfo m in FindAll(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { best = m; break; }
                if ((ps.Length == 0 || (ps.Length == 1 && value == null && ps[0].HasDefaultValue)) && best == null) best = m; // an event with no argument: the method's default
            }
            if (best == null) return false;
            ParameterInfo[] bp = best.GetParameters();
            object r = Invoke(best, target, bp.Length == 1 ? new[] { value == null && bp[0].HasDefaultValue ? bp[0].DefaultValue : value } : null);
            StartIfRoutine(target, r, name);
            return true;
        }

        // Calls a method by name and returns its result (StartCoroutine(string)).
        internal static object CallByName(Object target, string name, object value)
        {
            foreach (MethodInfo m in FindAll(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0 && value == null) return Invoke(m, target, null);
                if (ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value))) return Invoke(m, target, new[] { value });
            }
            return null;
        }
    }
}
