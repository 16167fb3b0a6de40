// Bolt-generated EntityEventListener<TState> (plain C#): an entity behaviour with one OnEvent per entity event.
namespace Bolt
{
    /// <summary>
    /// Every OnEvent overload is an empty virtual, so a derived behaviour overrides only the events
    /// it handles and the rest do nothing.
    /// </summary>
    public abstract class EntityEventListener<TState> : EntityEventListenerBase<TState>
    {
        public virtual void OnEvent(Event_ContainerDamage evnt) { }

        public virtual void OnEvent(Event_OnGetDamage evnt) { }

        public virtual void OnEvent(Event_SendMobStats evnt) { }

        public virtual void OnEvent(Event_CreatureAddEffect evnt) { }

        public virtual void OnEvent(Event_CreatureSetAsControlled evnt) { }

        public virtual void OnEvent(Event_OnUseUO evnt) { }

        public virtual void OnEvent(AttackEvent_Spd evnt) { }

        public virtual void OnEvent(AttackEvent_Strength evnt) { }

        public virtual void OnEvent(AttackEvent_Special evnt) { }

        /// <summary>
        /// The kick is an entity event, so it is raised on a lobby player's entity rather than sent
        /// globally.
        /// </summary>
        public virtual void OnEvent(LobbyEvent_KickPlayer evnt) { }
    }
}
