// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes built by host-registered builders.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;
        internal string m_Name;
        internal int m_BuildIndex;

        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_BuildIndex; } }
        public int handle { get { return m_Handle; } }
        /// <summary>
        /// Always built from the name under Assets/Scenes; Unity reports where the scene asset
        /// really lies.
        /// </summary>
        public string path { get { return m_Name == null ? "" : "Assets/Scenes/" + m_Name + ".unity"; } }
        public bool isLoaded { get { return m_Handle != 0 && SceneManager.IsLoaded(this); } }
        public bool IsValid() { return m_Handle != 0; }
        public int rootCount { get { return GetRootGameObjects().Length; } }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject g in Host.LiveSceneObjects())
                if (g.transform.parent == null && g.m_Scene.m_Handle == m_Handle) list.Add(g);
            return list.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public bool Equals(Scene o) { return m_Handle == o.m_Handle; }
        public override bool Equals(object o) { return o is Scene s && Equals(s); }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        static readonly List<string> s_Names = new List<string>();
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<Scene> s_Loaded = new List<Scene>();
        static int s_NextHandle = 2;
        static Scene s_Active;
        static readonly List<KeyValuePair<AsyncOperation, bool>> s_Pending = new List<KeyValuePair<AsyncOperation, bool>>();

        internal static readonly Scene DontDestroyScene = new Scene { m_Handle = 1, m_Name = "DontDestroyOnLoad", m_BuildIndex = -1 };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }

        /// <summary>Registers the builder of a scene; build indices follow the order of registration.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!s_Builders.ContainsKey(name)) s_Names.Add(name);
            s_Builders[name] = build;
        }

        public static int sceneCount { get { return s_Loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return s_Names.Count; } }

        public static Scene GetActiveScene() { return s_Active; }
        public static Scene GetSceneAt(int index) { return s_Loaded[index]; }

        public static Scene GetSceneByName(string name)
        {
            foreach (Scene s in s_Loaded) if (s.m_Name == name) return s;
            return default(Scene);
        }

        public static Scene GetSceneByBuildIndex(int index)
        {
            foreach (Scene s in s_Loaded) if (s.m_BuildIndex == index) return s;
            return default(Scene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!IsLoaded(scene)) return false;
            Scene old = s_Active;
            s_Active = scene;
            if (activeSceneChanged != null) activeSceneChanged(old, scene);
            return true;
        }

        internal static bool IsLoaded(Scene s)
        {
            foreach (Scene x in s_Loaded) if (x.m_Handle == s.m_Handle) return true;
            return false;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = Request(sceneName, mode);
            if (op == null) return;
            // Outside a frame the load runs before this call returns, and inside one it waits for
            // ProcessPending at the frame's end; Unity loads such a scene in the next frame.
            if (!Host.InFrame) ProcessPending();
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = Request(sceneName, mode);
            if (op != null) op.m_RequestFrame = Time.frameCount;
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // The scene is removed before this returns and the operation is already finished, even
            // when no loaded scene has that name; Unity unloads over later frames.
            AsyncOperation op = new AsyncOperation();
            Scene s = GetSceneByName(sceneName);
            if (s.IsValid()) Unload(s);
            op.Finish();
            return op;
        }

        static string NameOf(int index) { return index >= 0 && index < s_Names.Count ? s_Names[index] : "#" + index; }

        static AsyncOperation Request(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !s_Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            op.m_RequestFrame = int.MinValue;
            string n = sceneName;
            op.m_OnActivate = () => Load(n, mode);
            s_Pending.Add(new KeyValuePair<AsyncOperation, bool>(op, mode == LoadSceneMode.Single));
            return op;
        }

        // End of frame: synchronous loads, and async loads asked in an earlier frame that may activate.
        internal static void ProcessPending()
        {
            for (int i = 0; i < s_Pending.Count; i++)
            {
                AsyncOperation op = s_Pending[i].Key;
                if (op.m_RequestFrame >= Time.frameCount) continue;
                if (!op.allowSceneActivation)
                {
                    op.m_Progress = 0.9f;
                    continue;
                }
                s_Pending.RemoveAt(i--);
                op.m_OnActivate();
                op.Finish();
            }
        }

        static void Unload(Scene s)
        {
            Host.UnloadScene(s);
            s_Loaded.RemoveAll(x => x.m_Handle == s.m_Handle);
            if (sceneUnloaded != null) sceneUnloaded(s);
        }

        static void Load(string name, LoadSceneMode mode)
        {
            Scene old = s_Active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in Host.s_Objects.ToArray())
                {
                    if (g.m_Destroyed || g.m_IsAsset || g.transform.parent != null) continue;
                    if (g.m_Scene.m_Handle != DontDestroyScene.m_Handle) Object.DestroyImmediate(g);
                }
                foreach (Scene s in s_Loaded.ToArray()) Unload(s);
            }
            Scene scene = new Scene { m_Handle = s_NextHandle++, m_Name = name, m_BuildIndex = s_Names.IndexOf(name) };
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single)
            {
                s_Active = scene;
                Time.s_LevelLoadTime = Time.s_Time;
            }
            Scene keep = s_Active;
            s_Active = scene;
            try
            {
                Host.Build(s_Builders[name]);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            s_Active = keep;
            if (mode == LoadSceneMode.Single && activeSceneChanged != null) activeSceneChanged(old, scene);
            if (sceneLoaded != null) sceneLoaded(scene, mode);
            Host.ProcessDestroys();
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = new Scene { m_Handle = s_NextHandle++, m_Name = "", m_BuildIndex = -1 };
            s_Loaded.Add(s_Active);
        }
    }
}
