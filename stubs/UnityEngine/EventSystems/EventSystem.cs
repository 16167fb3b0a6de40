// Stand-in for UnityEngine.EventSystems.EventSystem/UIBehaviour (Unity UI): the current selection, headless.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;
        // Host hook: what IsPointerOverGameObject answers (false unless the host sets it).
        public static bool PointerOverUI;
        public GameObject firstSelectedGameObject;
        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// This stub finds or creates an EventSystem when none is current, unlike Unity, where
        /// current is simply null when no event system is active.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                if (_current == null) _current = FindObjectOfType<EventSystem>();
                if (_current == null) _current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return _current;
            }
            set { _current = value; }
        }

        private void Awake()
        {
            if (_current == null) _current = this;
        }

        private void OnEnable()
        {
            _current = this;
        }

        private void Start()
        {
            if (currentSelectedGameObject == null && firstSelectedGameObject != null) SetSelectedGameObject(firstSelectedGameObject);
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (currentSelectedGameObject == selected) return;
            GameObject old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            if (old != null)
                foreach (IDeselectHandler h in old.GetComponents<IDeselectHandler>()) h.OnDeselect(new BaseEventData(this));
            if (selected != null)
                foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>()) h.OnSelect(new BaseEventData(this));
        }

        public bool IsPointerOverGameObject()
        {
            return PointerOverUI;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return PointerOverUI;
        }
    }
}
