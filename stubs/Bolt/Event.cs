// Stand-in for Bolt.Event (Photon Bolt): base of the generated events; Send queues it for local delivery while Bolt runs.
namespace Bolt
{
    public abstract class Event
    {
        internal readonly BoltEntity m_Entity;
        internal readonly GlobalTargets m_GlobalTargets;
        internal readonly EntityTargets m_EntityTargets;

        protected Event(GlobalTargets targets)
        {
            m_GlobalTargets = targets;
        }

        protected Event(BoltEntity entity, EntityTargets targets)
        {
            m_Entity = entity;
            m_EntityTargets = targets;
        }

        /// <summary>True when this machine raised the event (false for one from BoltNetwork.Receive).</summary>
        public bool FromSelf { get; internal set; }

        /// <summary>The connection it came through; null when raised here.</summary>
        public BoltConnection RaisedBy { get; internal set; }

        public bool IsGlobalEvent { get { return ReferenceEquals(m_Entity, null); } }

        public void Send()
        {
            BoltNetwork.Raise(this);
        }
    }
}
