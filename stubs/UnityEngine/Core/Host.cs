// Stand-in for Unity's player loop (Unity engine): object registry, lifecycle, frame loop; driven by play/ and tests.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Component> s_Components = new List<Component>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static int s_Deferring;

        /// <summary>Every exception the scripts threw (and Debug.LogException got), oldest first.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;
        /// <summary>Urls given to Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>True while a frame runs.</summary>
        public static bool InFrame { get; private set; }

        internal static void Register(GameObject g) { s_Objects.Add(g); }
        internal static void Register(Component c) { s_Components.Add(c); }

        /// <summary>Destroys every scene object (OnDisable/OnDestroy run, as when the player quits), then resets time, input,
        /// random seed (from the clock, as each run of a player differs), the PlayerPrefs cache, paths and scenes. Prefab assets and the Resources/scene registries stay.</summary>
        public static void Reset(string persistentDataPath)
        {
            s_Deferring = 0;
            foreach (GameObject g in s_Objects.ToArray())
                if (!g.m_Destroyed && g.m_Transform.m_Parent == null && !g.m_IsAsset) DestroyNow(g);
            foreach (GameObject g in s_Objects.ToArray())
            {
                if (g.m_Destroyed || IsAssetTree(g)) continue;
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
            s_PendingDestroy.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Compact();
            Exceptions.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Random.InitState(Environment.TickCount);
            Application.Reset(persistentDataPath);
            PlayerPrefs.Reset();
            Screen.Reset();
            SceneManager.Reset();
            EngineExtras.Reset();
        }

        /// <summary>Runs n frames of 1/60 s each.</summary>
        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        static void RunFrame()
        {
            InFrame = true;
            try
            {
                Time.BeginFrame();
                Input.BeginFrame();
                StartPass();
                // Exactly one FixedUpdate and physics step runs per frame here whenever timeScale
                // is above zero. Unity runs zero or more fixed steps per frame, from the time
                // accumulated against fixedDeltaTime.
                if (Time.timeScale > 0f)
                {
                    Time.s_InFixed = true;
                    Time.s_FixedTime = Time.s_Time;
                    Pass("FixedUpdate");
                    SimulatePhysics(Time.fixedDeltaTime);
                    Coroutines.Run(Phase.Fixed);
                    Time.s_InFixed = false;
                }
                MouseEvents.Run();
                StartPass();
                Pass("Update");
                Coroutines.Run(Phase.Update);
                Invokes.Run();
                Pass("LateUpdate");
                Coroutines.Run(Phase.EndOfFrame);
                ProcessDestroys();
                SceneManager.ProcessPending();
                Compact();
            }
            finally
            {
                Time.s_InFixed = false;
                InFrame = false;
            }
        }

        static void SimulatePhysics(float step)
        {
            try
            {
                Physics2D.Simulate(step);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Runs Start on the objects that have not started, as Unity does before any input reaches them.</summary>
        public static void RunPendingStarts()
        {
            InFrame = true;
            try
            {
                StartPass();
            }
            finally
            {
                InFrame = false;
            }
        }

        /// <summary>Sends OnApplicationQuit to the active scripts, as Unity does before the player quits.</summary>
        public static void Quit()
        {
            foreach (Component c in s_Components.ToArray())
                if (c.m_On && !c.m_Destroyed) Messages.Call(c, "OnApplicationQuit");
        }

        // Repeats until nothing is pending: what a Start makes or turns on starts before the frame's FixedUpdate and physics, as in Unity.
        static void StartPass()
        {
            for (bool started = true; started;)
            {
                started = false;
                for (int i = 0; i < s_Components.Count; i++)
                {
                    Component c = s_Components[i];
                    if (c.m_Started || !c.m_On || c.m_Destroyed) continue;
                    c.m_Started = started = true;
                    Messages.Call(c, "Start");
                }
            }
        }

        static void Pass(string message)
        {
            int n = s_Components.Count;
            for (int i = 0; i < n; i++)
            {
                Component c = s_Components[i];
                if (!c.m_Started || !c.m_On || c.m_Destroyed) continue;
                System.Reflection.MethodInfo m = Messages.Find(c.GetType(), message);
                if (m != null) Messages.Call(c, m);
            }
        }

        static void Compact()
        {
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Components.RemoveAll(c => c.m_Destroyed);
        }

        // ---- building scenes and prefabs ----

        internal static void Defer(bool on) { s_Deferring += on ? 1 : -1; }

        /// <summary>Runs build with Awake/OnEnable held back, then wakes every active object in creation order (as a scene load does).</summary>
        public static void Build(Action build)
        {
            s_Deferring++;
            try
            {
                build();
            }
            finally
            {
                s_Deferring--;
            }
            if (s_Deferring > 0) return;
            for (int i = 0; i < s_Objects.Count; i++)
                if (!s_Objects[i].m_Destroyed) Refresh(s_Objects[i], false);
        }

        /// <summary>Makes go a prefab asset: out of every scene, never awake or updated, only a source for Instantiate.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            if (go.transform.parent != null) go.transform.SetParent(null, true);
            go.m_IsAsset = true;
            Refresh(go, true);
            return go;
        }

        internal static bool IsAssetTree(GameObject g)
        {
            Transform t = g.m_Transform;
            while (t.m_Parent != null) t = t.m_Parent;
            return t.gameObject.m_IsAsset;
        }

        internal static IEnumerable<GameObject> LiveSceneObjects()
        {
            for (int i = 0; i < s_Objects.Count; i++)
            {
                GameObject g = s_Objects[i];
                if (!g.m_Destroyed && !IsAssetTree(g)) yield return g;
            }
        }

        internal static int RootIndex(Transform t)
        {
            int i = 0;
            Scene s = t.gameObject.scene;
            foreach (GameObject g in LiveSceneObjects())
            {
                if (g.m_Transform.m_Parent != null || g.scene != s) continue;
                if (g.m_Transform == t) return i;
                i++;
            }
            return 0;
        }

        internal static List<Object> FindObjects(Type type, bool includeInactive, bool firstOnly)
        {
            List<Object> list = new List<Object>();
            bool wantGo = type == typeof(GameObject);
            foreach (GameObject g in LiveSceneObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (wantGo)
                {
                    list.Add(g);
                    if (firstOnly) return list;
                    continue;
                }
                foreach (Component c in g.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        list.Add(c);
                        if (firstOnly) return list;
                    }
                }
            }
            return list;
        }

        // ---- lifecycle ----

        internal static void Refresh(GameObject go, bool recursive)
        {
            if (s_Deferring > 0 || go.m_Destroyed || go.m_Dying) return;
            foreach (Component c in go.m_Components.ToArray()) RefreshComponent(c);
            if (!recursive) return;
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Refresh(child.gameObject, true);
        }

        internal static void RefreshComponent(Component c)
        {
            if (s_Deferring > 0 || c.m_Destroyed || c.m_Dying) return;
            GameObject go = c.m_GameObject;
            if (go.m_Dying) return;
            if (!c.m_Awoken && go.activeInHierarchy)
            {
                c.m_Awoken = true;
                Messages.Call(c, "Awake");
                if (c.m_Destroyed || c.m_Dying) return;
            }
            bool active = go.activeInHierarchy;
            Behaviour b = c as Behaviour;
            bool want = active && (b == null || b.m_Enabled);
            if (want && !c.m_On)
            {
                c.m_On = true;
                Messages.Call(c, "OnEnable");
            }
            else if (!want && c.m_On)
            {
                c.m_On = false;
                Messages.Call(c, "OnDisable");
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (!active && mb != null && mb.m_Coroutines != null && mb.m_Coroutines.Count > 0) Coroutines.StopAll(mb);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
        }

        // End of frame, and after a scene load: what its Awake destroyed gets no Start and its coroutines stop, as in Unity.
        internal static void ProcessDestroys()
        {
            for (int guard = 0; guard < 16; guard++)
            {
                List<Object> due = new List<Object>();
                for (int i = 0; i < s_PendingDestroy.Count; i++)
                {
                    if (s_PendingDestroy[i].Value <= Time.s_Time + 1e-5)
                    {
                        due.Add(s_PendingDestroy[i].Key);
                        s_PendingDestroy.RemoveAt(i--);
                    }
                }
                if (due.Count == 0) return;
                foreach (Object o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.m_Destroyed || o.m_Dying) return;
            if (o is GameObject g) DestroyGameObject(g);
            else if (o is Transform)
                Debug.LogError("Can't destroy Transform component of '" + o.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            else if (o is Component c) DestroyComponent(c);
            else
            {
                o.m_Dying = true;
                if (o is ScriptableObject)
                {
                    Messages.Call(o, "OnDisable");
                    Messages.Call(o, "OnDestroy");
                }
                o.m_Destroyed = true;
            }
        }

        static void CollectTree(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (Transform t in g.m_Transform.m_Children) CollectTree(t.gameObject, list);
        }

        static void DestroyGameObject(GameObject g)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(g, tree);
            foreach (GameObject x in tree) x.m_Dying = true;
            foreach (GameObject x in tree)
            {
                foreach (Component c in x.m_Components.ToArray())
                {
                    if (!c.m_On || c.m_Destroyed) continue;
                    c.m_On = false;
                    Messages.Call(c, "OnDisable");
                }
            }
            foreach (GameObject x in tree)
            {
                foreach (Component c in x.m_Components.ToArray())
                {
                    if (c.m_Destroyed) continue;
                    if (c.m_Awoken && !(c is Transform)) Messages.Call(c, "OnDestroy");
                    KillComponent(c);
                }
            }
            foreach (GameObject x in tree) x.m_Destroyed = true;
            Transform p = g.m_Transform.m_Parent;
            if (p != null) p.m_Children.Remove(g.m_Transform);
        }

        static void DestroyComponent(Component c)
        {
            c.m_Dying = true;
            if (c.m_On)
            {
                c.m_On = false;
                Messages.Call(c, "OnDisable");
            }
            if (c.m_Awoken) Messages.Call(c, "OnDestroy");
            KillComponent(c);
            c.m_GameObject.m_Components.Remove(c);
        }

        static void KillComponent(Component c)
        {
            c.m_Destroyed = true;
            c.m_On = false;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.m_Coroutines != null) Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
            }
        }

        // Destroys the root objects of that scene, with OnDisable/OnDestroy (scene unload).
        internal static void UnloadScene(Scene scene)
        {
            foreach (GameObject g in s_Objects.ToArray())
            {
                if (g.m_Destroyed || g.m_Transform.m_Parent != null || g.m_IsAsset) continue;
                if (g.m_Scene != scene) continue;
                DestroyNow(g);
            }
            for (int i = s_PendingDestroy.Count - 1; i >= 0; i--)
                if (s_PendingDestroy[i].Key.m_Destroyed) s_PendingDestroy.RemoveAt(i);
        }
    }
}
