// Stand-in for Bolt's state runtime (Photon Bolt): IState, the NetworkState/NetworkObject bases of generated states, callbacks by path.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bolt
{
    public delegate void PropertyCallbackSimple();

    public interface IState
    {
        void AddCallback(string path, PropertyCallbackSimple callback);
        void RemoveCallback(string path, PropertyCallbackSimple callback);
        void SetTransforms(NetworkTransform transform, Transform simulate);
        void ForceTransform(NetworkTransform transform, Vector3 position);
        void SetAnimator(Animator animator);
        Animator Animator { get; }
    }

    /// <summary>Base of generated property groups (objects and array elements): a change is reported to the owning state under its path.</summary>
    public abstract class NetworkObject
    {
        internal NetworkState m_Root;
        internal string m_Path;

        protected void Changed(string property)
        {
            if (m_Root != null) m_Root.OnChanged(m_Path + "." + property);
        }
    }

    /// <summary>Base of generated states: properties call Changed(name) when their value changes, which runs the callbacks added for that path and its parents.</summary>
    public abstract class NetworkState : NetworkObject, IState
    {
        readonly Dictionary<string, List<PropertyCallbackSimple>> m_Callbacks = new Dictionary<string, List<PropertyCallbackSimple>>();

        protected NetworkState()
        {
            m_Root = this;
            m_Path = "";
        }

        public Animator Animator { get; private set; }

        protected new void Changed(string property) { OnChanged(property); }

        protected T Object<T>(T child, string name) where T : NetworkObject
        {
            child.m_Root = this;
            child.m_Path = name;
            return child;
        }

        internal void OnChanged(string path)
        {
            if (path.StartsWith(".")) path = path.Substring(1);
            // callbacks on the path itself, then on each parent: "A[].B" -> "A[]" -> "A"
            Fire(path);
            int cut;
            while ((cut = path.LastIndexOf('.')) > 0)
            {
                path = path.Substring(0, cut);
                Fire(path);
            }
            if (path.EndsWith("[]")) Fire(path.Substring(0, path.Length - 2));
        }

        void Fire(string path)
        {
            List<PropertyCallbackSimple> list;
            if (!m_Callbacks.TryGetValue(path, out list)) return;
            foreach (PropertyCallbackSimple callback in list.ToArray()) callback();
        }

        public void AddCallback(string path, PropertyCallbackSimple callback)
        {
            List<PropertyCallbackSimple> list;
            if (!m_Callbacks.TryGetValue(path, out list)) m_Callbacks[path] = list = new List<PropertyCallbackSimple>();
            list.Add(callback);
        }

        public void RemoveCallback(string path, PropertyCallbackSimple callback)
        {
            List<PropertyCallbackSimple> list;
            if (m_Callbacks.TryGetValue(path, out list)) list.Remove(callback);
        }

        public void SetTransforms(NetworkTransform transform, Transform simulate)
        {
            if (transform != null) transform.Simulate = simulate;
        }

        public void ForceTransform(NetworkTransform transform, Vector3 position)
        {
            if (transform == null) return;
            transform.Position = position;
            if (transform.Simulate) transform.Simulate.position = position;
        }

        public void SetAnimator(Animator animator) { Animator = animator; }
    }

    /// <summary>A transform property: the Transform it follows and its last forced position.</summary>
    public class NetworkTransform
    {
        public Transform Simulate { get; internal set; }
        public Vector3 Position { get; internal set; }
    }

    /// <summary>A fixed-size array property of property groups; element i reports changes under "Name[]".</summary>
    public class NetworkArray_Objects<T> : NetworkObject where T : NetworkObject, new()
    {
        readonly T[] m_Items;

        public NetworkArray_Objects(NetworkState root, string name, int length)
        {
            m_Root = root;
            m_Path = name;
            m_Items = new T[length];
            for (int i = 0; i < length; i++)
            {
                m_Items[i] = new T();
                m_Items[i].m_Root = root;
                m_Items[i].m_Path = name + "[]";
            }
        }

        public int Length { get { return m_Items.Length; } }

        public T this[int index] { get { return m_Items[index]; } }
    }
}
