/*
 * Shows a tooltip after the pointer has rested on this UI element for Delay seconds, and hides it
 * when the pointer leaves, is released, or the object is disabled. Pointer events store the event
 * data and schedule Show with Unity's Invoke. Update then polls that stored data every frame: it
 * restarts the delay when the pointer moves, and cancels or hides once the data is cleared. While
 * an item from DragDropManager is dragged over a shown tooltip, the tooltip follows the pointer
 * through ToolTipManager. Subclasses build the tooltip in CreateToolTip and may veto it in
 * MayTrigger.
 */
namespace GalsaNia.Quatatia.Modules.ToolTips
{
    using Input = UnityEngine.Input;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public abstract class BaseToolTipTrigger : MonoBehaviour,
        IPointerEnterHandler,
        IPointerExitHandler,
        IPointerDownHandler,
        IPointerUpHandler
    {
        /// <summary>
        /// Seconds passed to Invoke before Show runs.
        /// </summary>
        [Range(0, 10)]
        public float Delay;

        public bool HideOnMouseExit = true;

        public float OffsetX = 50;

        public float OffsetY = 50;

        public bool Displayed
        {
            get { return _displayed; }
        }

        /// <summary>
        /// Counts the calls to Show that displayed a tooltip; nothing here resets it.
        /// </summary>
        public int Triggered
        {
            get { return _triggered; }
        }

        protected Vector2 _currentPosition;

        private bool _displayed;

        private int _triggered;

        /// <summary>
        /// Update reads this every frame; setting it to null makes the next Update cancel the
        /// pending Show or hide the tooltip.
        /// </summary>
        private PointerEventData _eventData;

        private bool _dragging;

        protected RectTransform _rectTransform;

        protected virtual void Awake()
        {
            _rectTransform = gameObject.GetComponent<RectTransform>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _currentPosition = eventData.position;
            _eventData = eventData;
            DelayedShow();
        }

        private void DelayedShow()
        {
            // The IsInvoking check keeps at most one Show pending, so repeated enter or down
            // events do not stack timers.
            if (MayTrigger() && !IsInvoking("Show"))
            {
                Invoke("Show", Delay);
            }
        }

        protected virtual bool MayTrigger()
        {
            return true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!_dragging)
            {
                // When HideOnMouseExit is false, a shown tooltip stays and the event data is kept,
                // so Update goes on tracking the pointer.
                if (!HideOnMouseExit && _displayed)
                {
                    return;
                }

                _eventData = null;

                if (!_displayed)
                {
                    CancelInvoke("Show");
                }
                else
                {
                    Hide();
                }
            }
        }

        private void Update()
        {
            if (!_dragging && _displayed && DragDropManager.ItemBeingDragged != null && _eventData != null)
            {
                _dragging = true;
                ToolTipManager.Instance.StartCoroutine(ToolTipManager.Instance.RepositionToolTip(_eventData.position));
            }

            // Any pointer movement restarts the delay, so the tooltip only appears after the
            // pointer has stayed still for Delay seconds.
            if (_eventData != null && _eventData.position != _currentPosition)
            {
                _currentPosition = _eventData.position;

                if (_dragging)
                {
                    if (DragDropManager.ItemBeingDragged != null)
                    {
                        ToolTipManager.Instance.UpateToolTipPosition(_eventData.delta);
                    }
                }
                else
                {
                    CancelInvoke("Show");

                    if (!_displayed)
                    {
                        DelayedShow();
                    }
                }
            }
            else if (_eventData == null)
            {
                if (!_displayed)
                {
                    CancelInvoke("Show");
                }
                else
                {
                    Hide();
                }
            }

            // The drag has ended, so leave dragging mode and clear the tooltip or its pending
            // Show.
            if (_dragging && DragDropManager.ItemBeingDragged == null)
            {
                _dragging = false;

                if (!_displayed)
                {
                    CancelInvoke("Show");
                    _eventData = null;
                }
                else
                {
                    Hide();
                }
            }
        }

        protected void Show()
        {
            // On touch-capable devices the tooltip is shown only while a touch is active;
            // otherwise Show hides instead.
            if (gameObject.activeInHierarchy &&
                (!Input.touchSupported || Input.touchCount > 0))
            {
                _displayed = true;
                ++_triggered;
                // The tooltip goes at the element's screen-space point plus OffsetX and OffsetY,
                // with the offset converted to screen units.
                var topRightCorner = Quatatia.Helper.WorldGUIUtils.ToScreenPoint(_rectTransform);
                var offset = Quatatia.Helper.WorldGUIUtils.ScaledToScreen(new Vector2(OffsetX, OffsetY), "UI_PopUp");

                CreateToolTip(topRightCorner + offset);
            }
            else
            {
                Hide();
            }
        }

        protected abstract void CreateToolTip(Vector2 position);


        public void Hide()
        {
            _eventData = null;
            CancelInvoke("Show");
            _displayed = false;
            _dragging = false;
            ToolTipManager.Instance.HideToolTip(this);
        }

        /// <summary>
        /// Resets the local state without calling ToolTipManager, for when the tooltip has been
        /// hidden from elsewhere.
        /// </summary>
        public void NotifyHidden()
        {
            _eventData = null;
            _displayed = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_displayed)
            {
                return;
            }

            // The position comes from the stored event data, not from the argument, so nothing is
            // updated if the pointer never entered.
            if (_eventData != null)
            {
                _currentPosition = _eventData.position;
            }

            DelayedShow();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_displayed)
            {
                CancelInvoke("Show");
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// Hiding here cancels any pending Show and tells ToolTipManager to drop this trigger's
        /// tooltip.
        /// </summary>
        private void OnDisable()
        {
            Hide();
        }

        private void OnDestroy()
        {
            Hide();
        }
    }
}
