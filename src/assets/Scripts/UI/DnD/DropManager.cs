/*
 * Receives Unity drop and pointer events for one object and passes them to the drop handlers
 * registered on it. It also relays drag begin and end messages from the message bus to every
 * handler. A drop or pointer-enter goes only to the first registered handler whose CheckDrop
 * passes. Registration order, which follows Awake order, therefore decides which handler wins when
 * several would accept the same item.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;


namespace GalsaNia.Scripts.UI
{
    public class DropManager : ViewModelBehavior,  UnityEngine.EventSystems.IDropHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Filled by RegisterDropHandler; handlers are never removed.
        /// </summary>
        private List<IDropHandler> _handler = new List<IDropHandler>();

        protected override void Init()
        {
            base.Init();
			AddSubscribtionForCleanup(_bus.Subscribe<BeginDragMessage>(OnBeginDrag));
			AddSubscribtionForCleanup(_bus.Subscribe<EndDragMessage>(OnEndDrag));
        }

        /// <summary>
        /// Every handler clears its drag-start highlight, whether or not it turned one on.
        /// </summary>
        private void OnEndDrag(EndDragMessage msg) {
            foreach(var handler in _handler) {
                handler.DragStopped();
            }
        }
 
        private void OnBeginDrag(BeginDragMessage msg)
        {
            foreach(var handler in _handler) {
                handler.DragStarted();
            }
        }

        public void RegisterDropHandler(IDropHandler handler)
        {
            _handler.Add(handler);
        }

        public void OnDrop(PointerEventData eventData)
        {
            foreach(var handler in _handler) {
                if (handler.CheckDrop()) {
                    // At most one handler receives the drop; the loop stops at the first one that
                    // accepts.
                    handler.Drop();
                    break;
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            foreach(var handler in _handler) {
                if (handler.CheckDrop())
                {
                    handler.PointerEntered(eventData);
                    break;
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Every handler resets its hover visuals, not just the one chosen on enter.
            foreach(var handler in _handler) {
                handler.PointerExited(eventData);
            }
        }
    }
}
