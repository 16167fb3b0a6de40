// Stand-in for UnityEngine.Resources (Unity engine): assets by path from a registry the host fills.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();

        /// <summary>Registers an asset under a Resources path ("Items/Sword"); a GameObject becomes a prefab asset.</summary>
        public static void Register(string path, Object asset)
        {
            path = Norm(path);
            if (asset is GameObject go && !go.m_IsAsset) Host.MakePrefab(go);
            if (string.IsNullOrEmpty(asset.m_Name) && !(asset is Component)) asset.m_Name = path.Substring(path.LastIndexOf('/') + 1);
            for (int i = 0; i < s_Assets.Count; i++)
            {
                if (string.Equals(s_Assets[i].Key, path, StringComparison.OrdinalIgnoreCase) && s_Assets[i].Value.GetType() == asset.GetType())
                {
                    s_Assets[i] = new KeyValuePair<string, Object>(path, asset);
                    return;
                }
            }
            s_Assets.Add(new KeyValuePair<string, Object>(path, asset));
        }

        static string Norm(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        static Object As(Object asset, Type type)
        {
            if (asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            foreach (KeyValuePair<string, Object> a in s_Assets)
            {
                if (!string.Equals(a.Key, path, StringComparison.OrdinalIgnoreCase)) continue;
                Object o = As(a.Value, systemTypeInstance);
                if (o != null) return o;
            }
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] r = new T[all.Length];
            for (int i = 0; i < r.Length; i++) r[i] = (T)all[i];
            return r;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            List<Object> list = new List<Object>();
            foreach (KeyValuePair<string, Object> a in s_Assets)
            {
                bool inside = path.Length == 0 || string.Equals(a.Key, path, StringComparison.OrdinalIgnoreCase)
                    || a.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase);
                if (!inside) continue;
                Object o = As(a.Value, systemTypeInstance);
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The operation comes back already finished and nothing is freed. Unity unloads
            // unreferenced assets asynchronously, so its operation completes later.
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }

        /// <summary>
        /// An empty body: the asset stays in the registry and in memory. Unity unloads the asset's
        /// data from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
