/*
 * Drag source that passes begin, drag and end events to the DragDropManager taken from the service
 * locator, handing it the IDragObjectDataProvider on the same object; Awake throws if there is
 * none. Holding the pointer still for 0.3 seconds also starts a drag. Subclasses react through the
 * Internal* hooks. If the object is disabled in the middle of a drag, the drag is ended and handed
 * over to ParkInputComponent's object.
 */
using System;
using System.Collections;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Service;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalsaNia.Scripts.UI
{
    public class DragObject : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        protected DragDropManager _manager;
        protected IDragObjectDataProvider _data;
        private PointerEventData _lastDragEvent;

        void Awake()
        {
            _manager = ServiceLocator.Instance.GetService<DragDropManager>();

            _data = gameObject.GetComponent<IDragObjectDataProvider>();
            if (_data == null)
            {
                throw new Exception("no IDragObjectDataProvider found on gameObject with DragObject component");
            }
        }

        private Coroutine _holdRoutine;
        /// <summary>
        /// Any pending hold timer is stopped first so only one can run.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (_holdRoutine != null)
            {
                StopCoroutine(_holdRoutine);
            }
            _holdRoutine = StartCoroutine(HoldDown(eventData));
        }

        /// <summary>
        /// Releasing before the 0.3 seconds pass cancels the hold-started drag.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (_holdRoutine != null)
            {
                StopCoroutine(_holdRoutine);
            }
        }

        IEnumerator HoldDown(PointerEventData eventData)
        {
            yield return new WaitForSeconds(0.3f);
            // The field is cleared before OnBeginDrag runs so that OnBeginDrag does not stop the
            // coroutine that is calling it.
            _holdRoutine = null;
            OnBeginDrag(eventData);
        }

        #region IBeginDragHandler implementation

        /// <summary>
        /// A real drag that starts first cancels the pending hold timer so the drag does not begin
        /// twice. When MayDrag is false, neither the manager nor InternalBeginDrag is called.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (_holdRoutine != null)
            {
                StopCoroutine(_holdRoutine);
                _holdRoutine = null;
            }
            if (_data.MayDrag)
            {
                _manager.DoDragDrop(_data);
                InternalBeginDrag(eventData);
            }
        }

        protected virtual void InternalBeginDrag(PointerEventData eventData)
        {
            
        }

        #endregion

        #region IDragHandler implementation

        public virtual void OnDrag(PointerEventData eventData)
        {
            // Kept so that OnDisable can end a drag that is still in progress.
            _lastDragEvent = eventData;
            _manager.OnDrag(eventData);
            InternalDrag(eventData);
        }

        protected virtual void InternalDrag(PointerEventData eventData)
        {
            
        }

        #endregion

        #region IEndDragHandler implementation

        public void OnEndDrag(PointerEventData eventData)
        {
            // Cleared so that OnDisable does not end this drag a second time.
            _lastDragEvent = null;
            _manager.OnEndDrag(eventData);
            InternalEndDrag(eventData);
        }

        protected virtual void  InternalEndDrag(PointerEventData eventData)
        {
            
        }

        #endregion

        void OnEnable()
        {
            _lastDragEvent = null;            
        }

        /// <summary>
        /// Sends end-drag to the current drag target, then points the event's drag and press
        /// targets at ParkInputComponent's object and sends it begin-drag, so further pointer
        /// movement goes there.
        /// </summary>
        void OnDisable()
        {
            if (_lastDragEvent != null)
            {
                ExecuteEvents.Execute<IEndDragHandler>(_lastDragEvent.pointerDrag, _lastDragEvent, ExecuteEvents.endDragHandler);

                _lastDragEvent.pointerDrag = ParkInputComponent.Instance.gameObject;
                _lastDragEvent.pointerPress = ParkInputComponent.Instance.gameObject;
                ExecuteEvents.Execute<IBeginDragHandler>(_lastDragEvent.pointerDrag, _lastDragEvent, ExecuteEvents.beginDragHandler);

                _lastDragEvent = null;
            }
        }
    }
}
