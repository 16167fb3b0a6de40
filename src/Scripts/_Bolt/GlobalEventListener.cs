// Bolt-generated GlobalEventListener (plain C#): the Bolt callbacks plus one OnEvent per global event.
namespace Bolt
{
    public abstract class GlobalEventListener : GlobalEventListenerBase
    {
        public virtual void OnEvent(Event_ShowPopup evnt) { }

        public virtual void OnEvent(GlobalEvent_ForceDungRequest evnt) { }

        public virtual void OnEvent(GlobalEvent_ForceDungSend evnt) { }

        public virtual void OnEvent(GlobalEvent_GetMoney evnt) { }

        public virtual void OnEvent(GlobalEvent_GetXP evnt) { }

        public virtual void OnEvent(GlobalEvent_PlayerSpawn evnt) { }
    }
}
