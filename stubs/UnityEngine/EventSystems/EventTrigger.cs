// Stand-in for UnityEngine.EventSystems.EventTrigger (Unity UI): entries of event type and callback.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected,
        Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
    }

    /// <summary>
    /// In this stub only select events reach the triggers by themselves; other types fire only
    /// through Run. Unity's EventTrigger implements the handler for every trigger type.
    /// </summary>
    public class EventTrigger : MonoBehaviour, ISelectHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public bool Run(EventTriggerType type, BaseEventData data)
        {
            bool any = false;
            foreach (Entry e in triggers.ToArray())
            {
                if (e.eventID != type) continue;
                UIClick.Run(() => e.callback.Invoke(data));
                any = true;
            }
            return any;
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            Run(EventTriggerType.Select, eventData);
        }
    }
}
