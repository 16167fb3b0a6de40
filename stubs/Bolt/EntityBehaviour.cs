// Stand-in for Bolt.EntityBehaviour / EntityBehaviour<TState> / EntityEventListenerBase<TState> (Photon Bolt): scripts on an entity, called on attach, detach, simulation and control.
using UnityEngine;

namespace Bolt
{
    public abstract class EntityBehaviour : MonoBehaviour
    {
        BoltEntity m_Entity;

        public BoltEntity entity
        {
            get
            {
                if (!m_Entity) m_Entity = GetComponent<BoltEntity>();
                return m_Entity;
            }
            set { m_Entity = value; }
        }

        public virtual void Initialized() { }
        public virtual void Attached() { }
        public virtual void Detached() { }
        public virtual void SimulateOwner() { }
        public virtual void SimulateController() { }
        public virtual void ControlGained() { }
        public virtual void ControlLost() { }
    }

    public abstract class EntityBehaviour<TState> : EntityBehaviour
    {
        public TState state { get { return entity.GetState<TState>(); } }
    }

    /// <summary>Base of the generated EntityEventListener&lt;TState&gt;: gets the entity's events through its OnEvent overloads.</summary>
    public abstract class EntityEventListenerBase<TState> : EntityBehaviour<TState>
    {
    }
}
