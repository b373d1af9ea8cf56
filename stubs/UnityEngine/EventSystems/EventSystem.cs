// Part of the Unity engine stand-in: the event system: the current one, the selected object, and the
// base classes of input modules and raycasters (no pointer is read: nothing is hit).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;

        public static EventSystem current
        {
            get { return _current != null ? _current : FindObjectOfType<EventSystem>(); }
            set { _current = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public int pixelDragThreshold { get; set; } = 10;

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            currentSelectedGameObject = selected;
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        /// <summary>Called when the module becomes the event system's active one; the module then
        /// selects what was selected before (with no device read, there is nothing else to set up).</summary>
        public virtual void ActivateModule()
        {
            EventSystem system = EventSystem.current;
            if (system != null)
            {
                system.SetSelectedGameObject(system.currentSelectedGameObject);
            }
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract Camera eventCamera { get; }
    }
}
