/*
 * A generic drop target that accepts only dragged items of type T. In Awake it registers with the
 * DropManager on the same object. That manager then calls CheckDrop, Drop, PointerEntered,
 * PointerExited, DragStarted and DragStopped, and the dragged item is always read from the static
 * DragDropManager.ItemBeingDragged. Subclasses override MayDrop to filter items and the Internal
 * methods to change behaviour; by default a drop sends the Action message up the hierarchy. While
 * an item hovers, the drop highlight shows and HideImageOnDrag is hidden. When a drag begins,
 * every handler that could accept the item shows its drag-start highlight.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Object = UnityEngine.Object;



namespace GalsaNia.Scripts.UI
{
    [RequireComponent(typeof(DropManager))]
    public class DropHandler<T> : MonoBehaviour, IDropHandler
    {
        public string Action;
        public Image HideImageOnDrag;
        public Transform DragDropHighlighting;
        public Transform DragStartedHighlighting;

        private void Awake()
        {
            // Starts with the drop highlight off and the image visible, then registers.
            // RequireComponent ensures a DropManager is present for GetComponent to find.
            if (DragDropHighlighting != null)
            {
                DragDropHighlighting.gameObject.SetActive(false);
            }
            if (HideImageOnDrag != null)
            {
                HideImageOnDrag.enabled = true;
            }

            var dropManager = gameObject.GetComponent<DropManager>();
            dropManager.RegisterDropHandler(this);
        }

        protected virtual void InternalDrop(T droppedObject)
        {
            // Calls the method named by Action on this object and its ancestors, passing the
            // dropped item. A null Action sends nothing.
            if (Action != null)
            {
                SendMessageUpwards(Action, droppedObject);
            }
        }

        protected virtual void InternalPointerEnter(PointerEventData eventData, T droppedObject)
        {
            // Only a non-null item turns on the hover visuals.
            if (droppedObject != null)
            {
                if (DragDropHighlighting != null)
                {
                    DragDropHighlighting.gameObject.SetActive(true);
                }
                if (HideImageOnDrag != null)
                {
                    HideImageOnDrag.enabled = false;
                }
            }
        }

        /// <summary>
        /// Hook for subclasses to reject items that already have the right type; the base accepts
        /// every one.
        /// </summary>
        protected virtual bool MayDrop(T droppedObject)
        {
            return true;
        }

        protected virtual void InternalPointerExit(PointerEventData eventData)
        {
            if (DragDropHighlighting != null)
            {
                DragDropHighlighting.gameObject.SetActive(false);
            }
            if (HideImageOnDrag != null)
            {
                HideImageOnDrag.enabled = true;
            }
        }

        public bool CheckDrop()
        {
            // True only when something is being dragged, it is a T, and MayDrop agrees. The type
            // test runs before the cast, so the cast cannot fail here.
            if (DragDropManager.ItemBeingDragged != null &&
                DragDropManager.ItemBeingDragged is T &&
                MayDrop((T) DragDropManager.ItemBeingDragged))
            {
                return true;
            }
            return false;
        }

        public void Drop()
        {
            // The cast is unchecked, so callers must have seen CheckDrop return true first, as
            // DropManager.OnDrop does. Afterwards the hover visuals are reset the same way as on
            // pointer exit.
            InternalDrop((T) DragDropManager.ItemBeingDragged);
            if (DragDropHighlighting != null)
            {
                DragDropHighlighting.gameObject.SetActive(false);
            }
            if (HideImageOnDrag != null)
            {
                HideImageOnDrag.enabled = true;
            }
        }

        public void PointerEntered(PointerEventData eventData)
        {
            // The cast is unchecked and relies on DropManager calling this only after CheckDrop
            // passed.
            InternalPointerEnter(eventData, (T) DragDropManager.ItemBeingDragged);
        }

        public void PointerExited(PointerEventData eventData)
        {
            InternalPointerExit(eventData);
        }

        public void DragStarted()
        {
            // Lights this target only if it could accept the item just picked up. For example, a
            // DropHandler<X> stays dark while a non-X item is dragged.
            if (CheckDrop() == false)
            {
                return;
            }
            if (DragStartedHighlighting != null)
            {
                DragStartedHighlighting.gameObject.SetActive(true);
            }
        }

        public void DragStopped()
        {
            // Clears unconditionally, so targets that never lit up are unaffected.
            if (DragStartedHighlighting != null)
            {
                DragStartedHighlighting.gameObject.SetActive(false);
            }
        }
    }
}
