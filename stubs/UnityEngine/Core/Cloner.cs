// Stand-in for Unity's Instantiate (Unity engine): deep-clones a GameObject tree and remaps inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        /// <summary>
        /// NonPublic is included, so every instance field is copied whatever its attributes; Unity
        /// copies only serialized fields and leaves the rest at the clone's constructed values.
        /// </summary>
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object Keep = new object();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original is Component oc ? oc.gameObject : null);
            if (src == null) return CloneAsset(original);

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root;
            Host.Defer(true);
            try
            {
                root = CloneTree(src, map, sources);
                root.m_Name = src.m_Name + "(Clone)";
                foreach (Component s in sources) CopyFields(s, (Component)map[s], map);
                Transform rt = root.m_Transform, st = src.m_Transform;
                root.m_Scene = SceneManager.GetActiveScene();
                if (setPose)
                {
                    rt.m_LocalPosition = pos;
                    rt.m_LocalRotation = rot;
                    if (parent != null) rt.SetParent(parent, true);
                }
                else if (parent == null || worldSpace)
                {
                    rt.m_LocalPosition = st.position;
                    rt.m_LocalRotation = st.rotation;
                    if (parent != null) rt.SetParent(parent, true);
                }
                else rt.SetParent(parent, false);
            }
            finally
            {
                Host.Defer(false);
            }
            Host.Refresh(root, true);
            return original is Component ? (Object)map[original] : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component> sources)
        {
            GameObject go = new GameObject(src.m_Name);
            Transform st = src.m_Transform;
            if (st.GetType() != typeof(Transform)) go.AddComponent(st.GetType());
            Transform t = go.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            go.m_Active = src.m_Active;
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            map[src] = go;
            map[st] = t;
            if (st.GetType() != typeof(Transform)) sources.Add(st);
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = (Component)New(c.GetType());
                n.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                go.m_Components.Add(n);
                Host.Register(n);
                map[c] = n;
                sources.Add(c);
            }
            foreach (Transform child in st.m_Children)
            {
                if (child.gameObject.m_Destroyed) continue;
                GameObject cc = CloneTree(child.gameObject, map, sources);
                cc.m_Transform.m_Parent = t;
                t.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Object copy = (Object)New(original.GetType());
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.m_Name = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                Messages.Call(copy, "Awake");
                Messages.Call(copy, "OnEnable");
            }
            return copy;
        }

        internal static object New(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            object o = RuntimeHelpers.GetUninitializedObject(t);
            if (o is Object uo) uo.m_InstanceId = Object.NewId();
            return o;
        }

        static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(GameObject) || t == typeof(object) || t == typeof(ValueType);
        }

        // Copies the instance fields of src onto dst (same type), from the most derived type down to the engine's base classes.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && !IsCore(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    object v = CloneValue(f.GetValue(src), map);
                    if (v != Keep) f.SetValue(dst, v);
                }
            }
        }

        // Unity-like: engine objects remapped (or shared), lists/arrays copied, [Serializable] classes deep-copied,
        // other containers and classes (not serialized by Unity) keep the clone's own constructed value.
        static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object mapped;
            if (v is Object uo) return map.TryGetValue(uo, out mapped) ? mapped : uo;
            Type t = v.GetType();
            // a listener on a method of an object inside the cloned tree (a persistent call) points at the clone
            if (v is Delegate d && d.Target is Object dt && map.TryGetValue(dt, out mapped)) return Delegate.CreateDelegate(t, mapped, d.Method);
            // Any struct and any delegate is shared as it is, while Unity serializes neither
            // delegates nor structs lacking [Serializable], so in Unity such fields keep the
            // clone's own values.
            if (t.IsValueType || v is string || v is Delegate || v is Type) return v;
            if (map.TryGetValue(v, out mapped)) return mapped;
            if (v is Array arr)
            {
                // Arrays of more than one dimension get a shallow copy, while Unity does not
                // serialize them at all.
                if (arr.Rank != 1) return arr.Clone();
                Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[v] = na;
                for (int i = 0; i < arr.Length; i++)
                {
                    object e = CloneValue(arr.GetValue(i), map);
                    na.SetValue(e == Keep ? arr.GetValue(i) : e, i);
                }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v;
                IList nl = (IList)Activator.CreateInstance(t, src.Count);
                map[v] = nl;
                foreach (object o in src)
                {
                    object e = CloneValue(o, map);
                    nl.Add(e == Keep ? o : e);
                }
                return nl;
            }
            if (t.Assembly == typeof(object).Assembly || !t.IsDefined(typeof(SerializableAttribute), false)) return Keep;
            object copy = New(t);
            map[v] = copy;
            CopyPlain(v, copy, map);
            return copy;
        }

        static void CopyPlain(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    object sv = f.GetValue(src);
                    object v = CloneValue(sv, map);
                    if (v == Keep)
                    {
                        if (f.GetValue(dst) != null) continue;
                        v = sv;
                    }
                    f.SetValue(dst, v);
                }
            }
        }
    }
}
