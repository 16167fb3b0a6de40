// Stand-in for BoltEntity (Photon Bolt): a networked object; attached ones are owned by this machine (or, through the host hook
// BoltNetwork.InstantiateRemote, by a peer on another machine) and hand out their state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Bolt;
using UnityEngine;

public class BoltEntity : MonoBehaviour
{
    static readonly Dictionary<Type, Type> s_StateClasses = new Dictionary<Type, Type>();

    // keyed by this component's instance id, so a copy made by Instantiate starts detached, with states of its own
    readonly Dictionary<Type, object> m_States = new Dictionary<Type, object>();
    List<Type> m_StateTypes;
    int m_AttachedId;
    int m_ControlId;
    int m_InstantiatedId;
    internal NetworkId m_NetworkId;
    internal BoltConnection m_Source;
    EntityBehaviour[] m_AttachedBehaviours = new EntityBehaviour[0];

    internal bool m_Attached { get { return m_AttachedId != 0 && m_AttachedId == GetInstanceID(); } }

    internal bool m_Instantiated
    {
        get { return m_InstantiatedId != 0 && m_InstantiatedId == GetInstanceID(); }
        set { m_InstantiatedId = value ? GetInstanceID() : 0; }
    }

    public bool IsAttached { get { return m_Attached && BoltNetwork.IsRunning; } }

    /// <summary>An attached entity made on this machine is owned here; one from a remote peer is owned there.</summary>
    public bool IsOwner { get { return IsAttached && m_Source == null; } }

    public bool HasControl
    {
        get { return IsAttached && m_ControlId == GetInstanceID(); }
        private set { m_ControlId = value ? GetInstanceID() : 0; }
    }

    public bool IsControllerOrOwner { get { return IsOwner || HasControl; } }

    public bool IsFrozen { get; private set; }

    public NetworkId NetworkId { get { return m_NetworkId; } }

    /// <summary>The connection this entity came from; null for entities made here.</summary>
    public BoltConnection Source { get { return m_Source; } }

    /// <summary>The remote connection given control; null while this machine keeps it.</summary>
    public BoltConnection Controller { get; private set; }

    public bool StateIs<TState>() { return StateIs(typeof(TState)); }

    public bool StateIs(Type type) { return DeclaredState(type) != null; }

    public TState GetState<TState>()
    {
        object s = State(typeof(TState));
        if (s is TState) return (TState)s;
        Debug.LogError("BoltEntity " + name + ": no state " + typeof(TState).Name);
        return default(TState);
    }

    public bool TryFindState<TState>(out TState state)
    {
        object s = DeclaredState(typeof(TState)) != null ? State(typeof(TState)) : null;
        state = s is TState ? (TState)s : default(TState);
        return s is TState;
    }

    public void TakeControl()
    {
        if (!IsOwner || HasControl) return;
        Controller = null;
        HasControl = true;
        foreach (EntityBehaviour b in GetComponents<EntityBehaviour>()) b.ControlGained();
    }

    public void ReleaseControl()
    {
        if (!HasControl) return;
        HasControl = false;
        foreach (EntityBehaviour b in GetComponents<EntityBehaviour>()) b.ControlLost();
    }

    public void AssignControl(BoltConnection connection)
    {
        if (!IsOwner) return;
        ReleaseControl();
        Controller = connection;
    }

    public void Freeze(bool freeze) { IsFrozen = freeze; }

    /// <summary>Destroys the entity through Bolt after the given seconds.</summary>
    public void DestroyDelayed(float time)
    {
        StartCoroutine(DestroyAfter(time));
    }

    IEnumerator DestroyAfter(float time)
    {
        yield return new WaitForSeconds(time);
        BoltNetwork.Destroy(this);
    }

    internal void Attach(NetworkId id)
    {
        m_NetworkId = id;
        m_AttachedId = GetInstanceID();
        IsFrozen = false;
        m_AttachedBehaviours = GetComponents<EntityBehaviour>();
        foreach (EntityBehaviour b in m_AttachedBehaviours) b.Initialized();
        foreach (EntityBehaviour b in m_AttachedBehaviours) b.Attached();
    }

    internal void Detach()
    {
        if (!m_Attached) return;
        // the behaviours seen at attach: when the object is being destroyed some may already be gone
        foreach (EntityBehaviour b in m_AttachedBehaviours) b.Detached();
        m_AttachedId = 0;
        m_Source = null;
        HasControl = false;
        Controller = null;
    }

    internal void Simulate()
    {
        if (IsFrozen) return;
        foreach (EntityBehaviour b in GetComponents<EntityBehaviour>())
        {
            if (!b || !b.enabled) continue;
            if (IsOwner) b.SimulateOwner();
            if (HasControl) b.SimulateController();
        }
    }

    void OnDestroy()
    {
        if (m_Attached) BoltNetwork.Forget(this);
    }

    /// <summary>The state the entity's behaviours declare (EntityBehaviour&lt;TState&gt; and their "state" properties) that is a wanted, the most derived one.</summary>
    Type DeclaredState(Type wanted)
    {
        if (m_StateTypes == null)
        {
            m_StateTypes = new List<Type>();
            foreach (EntityBehaviour b in GetComponents<EntityBehaviour>())
            {
                foreach (PropertyInfo p in b.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (p.Name == "state" && p.PropertyType.IsInterface && !m_StateTypes.Contains(p.PropertyType)) m_StateTypes.Add(p.PropertyType);
                }
            }
        }
        Type best = null;
        foreach (Type t in m_StateTypes)
        {
            if (wanted.IsAssignableFrom(t) && (best == null || best.IsAssignableFrom(t))) best = t;
        }
        return best;
    }

    /// <summary>The entity's state that is a wanted; made on first use (one per unrelated state the behaviours declare).</summary>
    object State(Type wanted)
    {
        foreach (object s in m_States.Values) if (wanted.IsInstanceOfType(s)) return s;
        Type type = DeclaredState(wanted) ?? (wanted.IsInterface && typeof(IState).IsAssignableFrom(wanted) ? wanted : null);
        if (type == null) return null;
        object state = CreateState(type);
        if (state != null) m_States[type] = state;
        return state;
    }

    /// <summary>Makes the generated state class that implements the interface (the one implementing the fewest interfaces, i.e. not a derived state), or a proxy when the game has no class for it.</summary>
    static object CreateState(Type stateInterface)
    {
        Type found;
        if (!s_StateClasses.TryGetValue(stateInterface, out found))
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t == null || t.IsAbstract || t.IsInterface || !typeof(NetworkState).IsAssignableFrom(t) || !stateInterface.IsAssignableFrom(t)) continue;
                    if (found == null || t.GetInterfaces().Length < found.GetInterfaces().Length) found = t;
                }
            }
            s_StateClasses[stateInterface] = found;
        }
        if (found == null) return StateProxy.Create(stateInterface);
        return Activator.CreateInstance(found);
    }
}
