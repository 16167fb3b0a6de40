// Stand-in for BoltNetwork (Photon Bolt): a loopback Bolt on this machine; offline until a launcher starts it, then entities, sessions, scenes and events run locally in Bolt's order.
using System;
using System.Collections.Generic;
using System.Reflection;
using Bolt;
using Bolt.Matchmaking;
using Bolt.Utils;
using UdpKit;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class BoltNetwork
{
    internal enum Mode
    {
        None,
        Server,
        Client,
        SinglePlayer
    }

    static Mode s_Mode;
    static bool s_Running;
    static bool s_ShuttingDown;
    static BoltPoll s_Poll;
    static GameObject s_Behaviours;
    static BoltConnection s_Server;
    static ulong s_NextId;
    static readonly List<BoltEntity> s_Entities = new List<BoltEntity>();
    static readonly List<BoltConnection> s_Connections = new List<BoltConnection>();
    static readonly Queue<Action> s_Steps = new Queue<Action>();
    static readonly List<Bolt.Event> s_Events = new List<Bolt.Event>();
    static readonly Dictionary<string, UdpChannelName> s_Channels = new Dictionary<string, UdpChannelName>();
    static readonly Dictionary<KeyValuePair<Type, Type>, MethodInfo> s_OnEvent = new Dictionary<KeyValuePair<Type, Type>, MethodInfo>();

    public static bool IsRunning
    {
        get
        {
            // Bolt's own object gone (destroyed, or the host reset the world): Bolt is no longer running
            if (s_Running && !s_Poll) ClearState();
            return s_Running;
        }
    }

    public static bool IsServer { get { return IsRunning && (s_Mode == Mode.Server || s_Mode == Mode.SinglePlayer); } }

    public static bool IsClient { get { return IsRunning && s_Mode == Mode.Client; } }

    public static bool IsSinglePlayer { get { return IsRunning && s_Mode == Mode.SinglePlayer; } }

    public static bool IsConnected { get { return IsServer || (IsClient && s_Server != null); } }

    /// <summary>The client's connection to its server; null on a server or when not connected.</summary>
    public static BoltConnection Server { get { return IsClient ? s_Server : null; } }

    public static IEnumerable<BoltEntity> Entities
    {
        get
        {
            if (!IsRunning) return new BoltEntity[0];
            s_Entities.RemoveAll(e => !e);
            return s_Entities.ToArray();
        }
    }

    public static IEnumerable<BoltConnection> Connections
    {
        get
        {
            if (!IsRunning) return new BoltConnection[0];
            if (s_Server != null) return new[] { s_Server };
            return s_Connections.ToArray();
        }
    }

    public static BoltEntity Instantiate(GameObject prefab)
    {
        GameObject go = prefab ? (GameObject)UnityEngine.Object.Instantiate(prefab) : null;
        return AttachNew(go);
    }

    public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject go = prefab ? (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation) : null;
        AttachNew(go);
        return go;
    }

    public static BoltEntity Attach(GameObject gameObject)
    {
        if (!IsRunning)
        {
            Debug.LogError("BoltNetwork.Attach: Bolt is not running");
            return null;
        }
        BoltEntity entity = gameObject.GetComponent<BoltEntity>() ?? gameObject.AddComponent<BoltEntity>();
        if (!entity.m_Attached) AttachEntity(entity);
        return entity;
    }

    public static void Destroy(GameObject gameObject)
    {
        if (!gameObject) return;
        BoltEntity entity = gameObject.GetComponent<BoltEntity>();
        if (entity) Destroy(entity);
        else UnityEngine.Object.Destroy(gameObject);
    }

    public static void Destroy(BoltEntity entity)
    {
        if (!entity) return;
        if (entity.m_Attached) Forget(entity);
        UnityEngine.Object.Destroy(entity.gameObject);
    }

    /// <summary>The server loads a scene: SceneLoadLocalBegin, the load, then on Bolt's next frame after it SceneLoadLocalDone (and SceneLoadRemoteDone for each client).</summary>
    public static void LoadScene(string scene)
    {
        if (!IsServer)
        {
            Debug.LogError("BoltNetwork.LoadScene: only the server loads scenes");
            return;
        }
        Load(scene);
    }

    /// <summary>Host hook: the server on another machine loads a scene, and this client loads it too.</summary>
    public static void LoadSceneFromServer(string scene)
    {
        if (IsClient) Load(scene);
    }

    static void Load(string scene)
    {
        foreach (GlobalEventListenerBase l in Listeners()) l.SceneLoadLocalBegin(scene);
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = null;
        loaded = (loadedScene, mode) =>
        {
            SceneManager.sceneLoaded -= loaded;
            if (!IsRunning) return;
            Post(() =>
            {
                foreach (GlobalEventListenerBase l in Listeners()) l.SceneLoadLocalDone(scene);
                // Real Bolt calls SceneLoadRemoteDone when a client reports it has finished
                // loading; here every connection counts as done right after the local load, since
                // no client loads anything.
                foreach (BoltConnection c in s_Connections.ToArray())
                    foreach (GlobalEventListenerBase l in Listeners()) l.SceneLoadRemoteDone(c);
            });
        };
        SceneManager.sceneLoaded += loaded;
        SceneManager.LoadScene(scene);
    }

    /// <summary>Stops Bolt the next frame: BoltShutdownBegin to every listener, entities detached, session closed, then the registered done callbacks.</summary>
    public static void Shutdown()
    {
        if (!IsRunning || s_ShuttingDown) return;
        s_ShuttingDown = true;
        Post(() =>
        {
            List<Action> done = new List<Action>();
            foreach (GlobalEventListenerBase l in Listeners()) l.BoltShutdownBegin(cb => done.Add(cb), UdpConnectionDisconnectReason.Disconnected);
            TearDown();
            foreach (Action cb in done) cb();
        });
    }

    /// <summary>Stops Bolt now, without callbacks.</summary>
    public static void ShutdownImmediate()
    {
        if (IsRunning) TearDown();
    }

    public static UdpChannelName CreateStreamChannel(string name, UdpChannelMode mode, int priority)
    {
        UdpChannelName channel;
        if (!s_Channels.TryGetValue(name, out channel))
        {
            channel = new UdpChannelName { Id = s_Channels.Count + 1, Name = name, Mode = mode, Priority = priority };
            s_Channels[name] = channel;
        }
        return channel;
    }

    public static void RegisterTokenClass<T>() where T : IProtocolToken, new()
    {
        ProtocolTokenUtils.Register(typeof(T));
    }

    // ---- loopback machinery (used by the launcher, matchmaking, entities, events) ----

    internal static void Start(Mode mode)
    {
        if (IsRunning)
        {
            Debug.LogError("Bolt is already running");
            return;
        }
        s_Mode = mode;
        s_Running = true;
        s_ShuttingDown = false;
        s_NextId = 0;
        GameObject control = new GameObject("BoltControl");
        UnityEngine.Object.DontDestroyOnLoad(control);
        s_Poll = control.AddComponent<BoltPoll>();
        CreateGlobalBehaviours();
        Post(() =>
        {
            foreach (GlobalEventListenerBase l in Listeners()) l.BoltStartBegin();
        });
        Post(() =>
        {
            foreach (GlobalEventListenerBase l in Listeners()) l.BoltStartDone();
            if (s_Mode == Mode.Client)
                Post(() =>
                {
                    // Real Bolt calls SessionListUpdated whenever the matchmaking room list
                    // changes; here a client gets the list once, one Bolt frame after
                    // BoltStartDone, holding only this process's open sessions.
                    Map<Guid, UdpSession> sessions = BoltMatchmaking.SessionMap();
                    foreach (GlobalEventListenerBase l in Listeners()) l.SessionListUpdated(sessions);
                });
        });
    }

    /// <summary>Runs a step on the next frame, in order.</summary>
    internal static void Post(Action step)
    {
        s_Steps.Enqueue(step);
    }

    /// <summary>The active listeners on this machine.</summary>
    internal static GlobalEventListenerBase[] Listeners()
    {
        return Array.FindAll(UnityEngine.Object.FindObjectsOfType<GlobalEventListenerBase>(), l => l && l.isActiveAndEnabled);
    }

    internal static BoltConnection ConnectToServer(IProtocolToken token)
    {
        s_Server = new BoltConnection(new UdpEndPoint(0x7F000001, 54321), token);
        return s_Server;
    }

    internal static void DropConnection(BoltConnection connection)
    {
        if (!connection.IsConnected) return;
        connection.IsConnected = false;
        bool wasServer = connection == s_Server;
        s_Connections.Remove(connection);
        if (wasServer)
        {
            s_Server = null;
            BoltMatchmaking.Leave(false);
        }
        foreach (GlobalEventListenerBase l in Listeners()) l.Disconnected(connection);
    }

    /// <summary>An event's Send: queued for delivery on the next frame while Bolt runs; offline nothing is sent.</summary>
    internal static void Raise(Bolt.Event evnt)
    {
        if (!IsRunning) return;
        evnt.FromSelf = true;
        evnt.RaisedBy = null;
        s_Events.Add(evnt);
        // Real Bolt sends such an event to the other peers over the network; this stub only
        // appends it to SentToRemote, and nothing leaves the process.
        if ((s_Server != null || s_Connections.Count > 0) && ReachesOthers(evnt)) SentToRemote.Add(evnt);
    }

    // ---- host hooks: the peers on other machines (a test or a tool plays them) ----

    /// <summary>Host hook: the events this machine sent that reach peers on other machines, oldest first.</summary>
    public static readonly List<Bolt.Event> SentToRemote = new List<Bolt.Event>();

    /// <summary>Host hook: a client on another machine joins this server's session (Connected to every listener).</summary>
    public static BoltConnection AddRemoteClient(IProtocolToken token = null)
    {
        BoltConnection connection = new BoltConnection(new UdpEndPoint(0x7F000001, (ushort)(54322 + s_Connections.Count)), token);
        s_Connections.Add(connection);
        if (BoltMatchmaking.CurrentSession != null) BoltMatchmaking.CurrentSession.ConnectionsCurrent++;
        foreach (GlobalEventListenerBase l in Listeners()) l.Connected(connection);
        return connection;
    }

    /// <summary>Host hook: an entity a peer on another machine made arrives here, owned there (Source is its connection).</summary>
    public static BoltEntity InstantiateRemote(GameObject prefab, BoltConnection source)
    {
        return AttachNew((GameObject)UnityEngine.Object.Instantiate(prefab), source);
    }

    /// <summary>Host hook: an event a peer on another machine sent, delivered here on Bolt's next frame.</summary>
    public static void Receive(Bolt.Event evnt, BoltConnection from)
    {
        if (!IsRunning) return;
        evnt.FromSelf = false;
        evnt.RaisedBy = from;
        s_Events.Add(evnt);
    }

    /// <summary>Host hook: bytes a peer on another machine streamed to this one, handed to the listeners on Bolt's next frame.</summary>
    public static void ReceiveStream(BoltConnection from, UdpChannelName channel, byte[] data)
    {
        Post(() =>
        {
            foreach (GlobalEventListenerBase l in Listeners()) l.StreamDataReceived(from, new UdpStreamData { Channel = channel, Data = data });
        });
    }

    static bool ReachesOthers(Bolt.Event evnt)
    {
        if (evnt.IsGlobalEvent)
            return evnt.m_GlobalTargets == GlobalTargets.Everyone || evnt.m_GlobalTargets == GlobalTargets.Others
                || (evnt.m_GlobalTargets == GlobalTargets.OnlyServer && IsClient) || (evnt.m_GlobalTargets == GlobalTargets.AllClients && IsServer);
        BoltEntity entity = evnt.m_Entity;
        return evnt.m_EntityTargets == EntityTargets.Everyone || evnt.m_EntityTargets == EntityTargets.EveryoneExceptOwner
            || (evnt.m_EntityTargets == EntityTargets.OnlyOwner && entity && !entity.IsOwner)
            || (evnt.m_EntityTargets == EntityTargets.OnlyController && entity && entity.Controller != null);
    }

    internal static void Poll(BoltPoll poll)
    {
        if (poll != s_Poll || !IsRunning) return;
        int steps = s_Steps.Count;
        for (int i = 0; i < steps && s_Steps.Count > 0; i++)
        {
            Action step = s_Steps.Dequeue();
            try { step(); }
            catch (Exception e) { Debug.LogException(e); }
            if (!s_Running) return;
        }
        Bolt.Event[] events = s_Events.ToArray();
        s_Events.Clear();
        foreach (Bolt.Event e in events) Deliver(e);
    }

    internal static void SimulateEntities(BoltPoll poll)
    {
        if (poll != s_Poll || !IsRunning) return;
        foreach (BoltEntity e in s_Entities.ToArray())
        {
            if (e && e.m_Attached && e.gameObject.activeInHierarchy) e.Simulate();
        }
    }

    /// <summary>An entity destroyed outside Bolt, or by BoltNetwork.Destroy: detached and dropped.</summary>
    internal static void Forget(BoltEntity entity)
    {
        s_Entities.Remove(entity);
        if (!entity.m_Attached) return;
        entity.Detach();
        foreach (GlobalEventListenerBase l in Listeners()) l.EntityDetached(entity);
    }

    static BoltEntity AttachNew(GameObject go, BoltConnection source = null)
    {
        if (!go)
        {
            Debug.LogError("BoltNetwork.Instantiate: no prefab");
            return null;
        }
        if (!IsRunning)
        {
            Debug.LogError("BoltNetwork.Instantiate: Bolt is not running; " + go.name + " is not attached");
            return go.GetComponent<BoltEntity>();
        }
        BoltEntity entity = go.GetComponent<BoltEntity>() ?? go.AddComponent<BoltEntity>();
        entity.m_Instantiated = true;
        entity.m_Source = source;
        AttachEntity(entity);
        return entity;
    }

    static void AttachEntity(BoltEntity entity)
    {
        s_Entities.Add(entity);
        entity.Attach(new NetworkId(++s_NextId));
        foreach (GlobalEventListenerBase l in Listeners()) l.EntityAttached(entity);
    }

    static void CreateGlobalBehaviours()
    {
        BoltNetworkModes mode = s_Mode == Mode.Client ? BoltNetworkModes.Client : BoltNetworkModes.Server;
        string scene = SceneManager.GetActiveScene().name;
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types; }
            foreach (Type t in types)
            {
                if (t == null || t.IsAbstract || !typeof(MonoBehaviour).IsAssignableFrom(t)) continue;
                BoltGlobalBehaviourAttribute a = (BoltGlobalBehaviourAttribute)Attribute.GetCustomAttribute(t, typeof(BoltGlobalBehaviourAttribute));
                if (a == null || (a.Mode & mode) == 0) continue;
                if (a.Scenes != null && a.Scenes.Length > 0 && Array.IndexOf(a.Scenes, scene) < 0) continue;
                if (!s_Behaviours)
                {
                    s_Behaviours = new GameObject("BoltBehaviours");
                    UnityEngine.Object.DontDestroyOnLoad(s_Behaviours);
                }
                s_Behaviours.AddComponent(t);
            }
        }
    }

    static void Deliver(Bolt.Event evnt)
    {
        if (evnt.IsGlobalEvent)
        {
            bool here = evnt.m_GlobalTargets == GlobalTargets.Everyone
                || (evnt.m_GlobalTargets == GlobalTargets.Others && !evnt.FromSelf)
                || (evnt.m_GlobalTargets == GlobalTargets.OnlyServer && IsServer)
                || (evnt.m_GlobalTargets == GlobalTargets.AllClients && IsClient);
            if (!here) return; // the other peers are not on this machine
            foreach (GlobalEventListenerBase l in Listeners()) Invoke(l, evnt);
            return;
        }
        BoltEntity entity = evnt.m_Entity;
        if (!entity || !entity.m_Attached) return;
        bool deliver = evnt.m_EntityTargets == EntityTargets.Everyone || (evnt.m_EntityTargets == EntityTargets.OnlySelf && evnt.FromSelf)
            || (evnt.m_EntityTargets == EntityTargets.OnlyOwner && entity.IsOwner)
            || (evnt.m_EntityTargets == EntityTargets.OnlyController && entity.HasControl)
            || (evnt.m_EntityTargets == EntityTargets.EveryoneExceptOwner && !entity.IsOwner);
        if (!deliver) return;
        foreach (EntityBehaviour b in entity.GetComponents<EntityBehaviour>())
        {
            if (b) Invoke(b, evnt);
        }
    }

    static void Invoke(object listener, Bolt.Event evnt)
    {
        KeyValuePair<Type, Type> key = new KeyValuePair<Type, Type>(listener.GetType(), evnt.GetType());
        MethodInfo method;
        if (!s_OnEvent.TryGetValue(key, out method))
        {
            method = key.Key.GetMethod("OnEvent", BindingFlags.Public | BindingFlags.Instance, null, new[] { key.Value }, null);
            s_OnEvent[key] = method;
        }
        if (method == null) return;
        try { method.Invoke(listener, new object[] { evnt }); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
    }

    static void TearDown()
    {
        bool hosted = IsServer;
        foreach (BoltEntity e in s_Entities.ToArray())
        {
            if (!e) continue;
            Forget(e);
            if (e.m_Instantiated) UnityEngine.Object.Destroy(e.gameObject);
        }
        BoltMatchmaking.Leave(hosted);
        if (s_Behaviours) UnityEngine.Object.Destroy(s_Behaviours);
        if (s_Poll) UnityEngine.Object.Destroy(s_Poll.gameObject);
        ClearState();
    }

    /// <summary>Clears the loopback's state without callbacks (its objects are gone).</summary>
    static void ClearState()
    {
        s_Running = false;
        s_ShuttingDown = false;
        s_Mode = Mode.None;
        s_Poll = null;
        s_Behaviours = null;
        s_Server = null;
        s_Entities.Clear();
        s_Connections.Clear();
        s_Steps.Clear();
        s_Events.Clear();
        SentToRemote.Clear();
        BoltMatchmaking.Clear();
    }
}
