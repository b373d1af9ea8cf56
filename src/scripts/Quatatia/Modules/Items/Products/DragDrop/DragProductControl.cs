/*
 * Product drag-and-drop that can hand the drag over to construction placement. DragProductControl
 * keeps the construction control, turns off border scrolling and creates DragProductInputMode. The
 * mode turns off raycasts on the cursor icon while dragging and turns them back on in Cancel and
 * Commit. When the pointer is over an object without a RectTransform, meaning something outside
 * the UI, and a current cell exists, it starts a construction input mode for that cell and cancels
 * the drag.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Construction.Input;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Products.DragDrop
{
    public class DragProductControl : DragDropControle
    {
        private EntityConstructionControl _constructionControl;

        public DragProductControl(object draggedObject, EntityConstructionControl constructionControl) : base(draggedObject)
        {
            _constructionControl = constructionControl;
            // Dragging a product near the screen edge does not scroll the view.
            ShouldScrollAtBorder = false;
        }

        public override DragDropInputMode CreateInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image icon)
        {
            return
                new DragProductInputMode(manager, messageBus, draggedObject, icon, this, _constructionControl);
        }
    }

    public class DragProductInputMode : DragDropDragMode
    {
        private EntityConstructionControl _constructionControl;
        public DragProductInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image cursor, DragDropControle dragControl, EntityConstructionControl control) : base(manager, messageBus, draggedObject, cursor, dragControl)
        {
            _constructionControl = control;
        }

        public override void Start()
        {
            base.Start();
            // Stops the icon from catching raycasts, so pointerEnter reports what lies under the
            // cursor and not the icon's own RectTransform.
            _cursorIcon.raycastTarget = false;
        }

        public override void Cancel()
        {
            base.Cancel();
            _cursorIcon.raycastTarget = true;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            // A non-RectTransform target means the pointer has left the UI and is over a scene
            // object.
            if (eventData.pointerEnter != null && !(eventData.pointerEnter.transform is RectTransform))
            {
                // Without a current cell the drag just continues over the scene.
                if(_currentCell != null)
                {
                    IInputManager constructionInputManager = ServiceLocator.Instance.GetService<IInputManager>();
                    // The construction mode is built for the cell under the pointer, and the
                    // product drag is cancelled right after.
                    constructionInputManager.StartInputMode(_constructionControl.CreateConstructionInputMode(_messageBus, _currentCell, false, true));
                    _manager.CancelInput();
                }
            }
        }

        public override void Commit()
        {
            base.Commit();
            _cursorIcon.raycastTarget = true;
        }
    }

}
