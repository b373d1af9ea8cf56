/*
 * Runs the drag mode for collecting waste with the cursor. Start shows a hint and makes the cursor
 * icon ignore raycasts, so that pointerEnter reports the UI under it; Commit and Cancel hide the
 * hint and restore raycasting. While dragging, OnDrag moves the drag onto the cursor icon and
 * calls OnClick on any CollectWastePin found under the pointer, so sweeping across pins triggers
 * each one in turn. SetDown places the icon at the mouse when the button goes down.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input;

namespace GalsaNia.Quatatia.Modules.Waste
{
    public class CollectWasteInputMode : DragDropDragMode
    {
        public CollectWasteInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image cursor, CollectWasteControl controle)
                : base(manager, messageBus, draggedObject, cursor, controle)
        {
        }

        public override void Start()
        {
            base.Start();

            _messageBus.Publish(new ShowHintMessage(this, new HintConfig("hint_collect_waste", Loca.Get("hint_collect_waste"))));

            // Otherwise the icon itself would sit under the pointer and pointerEnter would never
            // reach the pins beneath it.
            _cursorIcon.raycastTarget = false;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (eventData.pointerDrag != _cursorIcon.gameObject)
            { // Make sure the cursor icon handles the drag events
                // The object the drag began on first gets its end-drag, then the cursor icon gets
                // begin-drag, so each side sees a complete drag pair.
                ExecuteEvents.Execute(eventData.pointerDrag, eventData, ExecuteEvents.endDragHandler);
                eventData.pointerDrag = _cursorIcon.gameObject;
                ExecuteEvents.Execute(_cursorIcon.gameObject, eventData, ExecuteEvents.beginDragHandler);
            }

            // Only UI elements are searched, and the pin component may sit on a child of the
            // entered object rather than on the object itself.
            if (eventData.pointerEnter != null && (eventData.pointerEnter.transform) is RectTransform)
            {
                CollectWastePin pin = eventData.pointerEnter.GetComponentInChildren<CollectWastePin>();
                if (pin != null)
                {
                    pin.OnClick();
                }
            }

            base.OnDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            // End-drag events still addressed to the old drag object are dropped, so only the
            // redirected drag on the cursor icon finishes the mode.
            if (eventData.pointerDrag == _cursorIcon.gameObject)
            {
                base.OnEndDrag(eventData);
            }
        }

        public override void Commit()
        {
            base.Commit();

            _messageBus.Publish(new HideHintMessage(this, "hint_collect_waste"));

            // Undoes the change made in Start; Cancel below does the same.
            _cursorIcon.raycastTarget = true;
        }

        public override void Cancel()
        {
            base.Cancel();

            _messageBus.Publish(new HideHintMessage(this, "hint_collect_waste"));

            _cursorIcon.raycastTarget = true;
        }

        public override void SetDown(bool down, Cell cell, GameEntity entity)
        {
            base.SetDown(down, cell, entity);

            if (down)
            {
                // Moves the icon to the pointer position measured in the UI_Ingame space and makes
                // it the EventSystem's selected object.
                _cursorIcon.rectTransform.position = GalsaNia.Quatatia.Helper.WorldGUIUtils.MousePosition("UI_Ingame");
                EventSystem.current.SetSelectedGameObject(_cursorIcon.gameObject);
            }
        }
    }
}
