/*
 * UI component on the instantiated drag icon that receives EventSystem drag callbacks and forwards
 * them to its DragDropManager, which passes them on to the active input mode. It tracks whether a
 * drag is under way so the attention bounce plays only while idle. Over a valid target it swaps
 * the icon for a highlight object, and it tears itself down when the manager destroys the cursor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Input.DragDrop
{
    public class DragDropCursor : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Image DragDropIcon;

        /// <summary>
        /// Assigned by DragDropManager.DoDragDrop right after the prefab is instantiated.
        /// </summary>
        [HideInInspector]
        public DragDropManager Manager;

        public GameObject Highlight;

        private bool _isDragging = false;

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            Manager.OnDrag(eventData);
            _isDragging = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            Manager.OnEndDrag(eventData);
            _isDragging = false;
        }

        public void OnBounceCursor()
        {
            if(!_isDragging)
            {
                RectTransform cursorRectTransform = (RectTransform)gameObject.transform;
                // Moves up 100 units over 0.1 s, then BounceDown drops the same 100 over 0.8 s, so
                // the icon ends where it started.
                LeanTween.moveY(cursorRectTransform, cursorRectTransform.anchoredPosition.y + 100, 0.1f).setEase(LeanTweenType.easeOutSine).onComplete = BounceDown;
            }
        }

        public void ToggleHighlight(bool highlight)
        {
            if(Highlight != null)
            {
                // The icon is hidden while the highlight shows; without a Highlight object nothing
                // changes.
                DragDropIcon.enabled = !highlight;
                Highlight.SetActive(highlight);
            }
        }

        private void BounceDown()
        {
            RectTransform cursorRectTransform = (RectTransform)gameObject.transform;
            LeanTween.moveY(cursorRectTransform, cursorRectTransform.anchoredPosition.y - 100, 0.8f).setEase(LeanTweenType.easeOutBounce);
        }

        public void StopTween()
        {
            LeanTween.cancel(gameObject);
        }

        public void Destroy()
        {
            // Deactivated first so it vanishes at once, since Destroy only takes effect at the end
            // of the frame.
            gameObject.SetActive(false);
            GameObject.Destroy(gameObject);
        }
    }
}
