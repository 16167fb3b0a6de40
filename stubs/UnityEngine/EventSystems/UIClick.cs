// Host helper (no Unity counterpart): one pointer click on a GameObject, as the EventSystem would deliver it.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class UIClick
    {
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool handled = false;
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = Input.mousePosition;
            data.pointerPress = go;
            data.clickCount = 1;
            // Handlers are looked up on go alone; Unity's input module passes a press up the
            // parents to the nearest object that handles it.
            foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>())
            {
                if (h is Behaviour b && !b.isActiveAndEnabled) continue;
                Run(() => h.OnPointerDown(data)); handled = true;
            }
            foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>())
            {
                if (h is Behaviour b && !b.isActiveAndEnabled) continue;
                Run(() => h.OnPointerUp(data)); handled = true;
            }
            Selectable sel = go.GetComponent<Selectable>();
            if (sel != null && sel.IsInteractable() && sel.isActiveAndEnabled)
            {
                EventSystem.current.SetSelectedGameObject(go);
            }
            foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>())
            {
                if (h is Behaviour b && !b.isActiveAndEnabled) continue;
                if (h is Selectable s && !s.IsInteractable()) continue;
                Run(() => h.OnPointerClick(data)); handled = true;
            }
            foreach (EventTrigger t in go.GetComponents<EventTrigger>())
            {
                if (!t.isActiveAndEnabled) continue;
                if (t.Run(EventTriggerType.PointerDown, data)) handled = true;
                if (t.Run(EventTriggerType.PointerUp, data)) handled = true;
                if (t.Run(EventTriggerType.PointerClick, data)) handled = true;
            }
            return handled;
        }

        // One handler call as the EventSystem makes it: a throw is logged and the game goes on.
        public static void Run(System.Action call)
        {
            try
            {
                call();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
