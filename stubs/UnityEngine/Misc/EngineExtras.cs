// Host helper (no Unity counterpart): clears the static state of the non-core engine stand-ins; Host.Reset should call it.
namespace UnityEngine
{
    public static class EngineExtras
    {
        public static void Reset()
        {
            Physics2D.ResetState();
            EventSystems.EventSystem.PointerOverUI = false;
            EventSystems.EventSystem.current = null;
            Analytics.Analytics.Events.Clear();
            Cursor.visible = true;
            Cursor.current = null;
            Gizmos.color = Color.white;
        }
    }
}
