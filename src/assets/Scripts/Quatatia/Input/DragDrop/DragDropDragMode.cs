/*
 * Default drag input mode: Start shows the cursor icon, triggers highlights and announces the
 * drag. Each drag event moves the icon, maps the ground hit to a Cell, and tracks which scene drop
 * handler lies under the pointer, telling handlers when the pointer enters and leaves them. On
 * release it records the event and asks the input manager to stop with a commit. Commit then
 * offers the drop to the handler under the pointer and publishes NoDropTargetFoundMessage if none
 * accepts it. Commit and Cancel share the same teardown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Input.DragDrop
{
	public class DragDropDragMode : DragDropInputMode
	{
        /// <summary>
        /// Every layer except Player and PlayerCollision, so drop-handler raycasts pass through
        /// player colliders.
        /// </summary>
        protected int _layerMask = ~((1 << LayerMask.NameToLayer("PlayerCollision")) | (1 << LayerMask.NameToLayer("Player")));
		protected Cell _currentCell;
		protected Image _cursorIcon;
		private Vector2 _screenOffsetFactor;
		protected PointerEventData _draggedEventData;
		private ISceneDropHandler _currentSceneDropHandler;

        public DragDropDragMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image cursor, DragDropControle controle) : base(controle)
		{
			_manager = manager;
			_messageBus = messageBus;
			_draggedObject = draggedObject;
			_cursorIcon = cursor;
			RectTransform cursorCanvasRect = (RectTransform)_cursorIcon.canvas.transform;
			// Converts screen pixels into canvas units; with a 1920-wide canvas on a 960-pixel
			// screen the factor is 2, so pointer x 100 places the icon at 200.
			_screenOffsetFactor = new Vector2 (cursorCanvasRect.sizeDelta.x/Screen.width, cursorCanvasRect.sizeDelta.y/Screen.height);
		}

		public override void Start()
		{
			_running = true;
			_cursorIcon.gameObject.SetActive(true);
			_cursorIcon.rectTransform.anchoredPosition = WorldGUIUtils.MousePosition("UI_Ingame");
			
			HighlightObjects();
			_messageBus.Publish(new BeginDragMessage(this));
		}

		public override void OnDrag(PointerEventData eventData)
		{
			_cursorIcon.rectTransform.anchoredPosition = Vector2.Scale(eventData.position, _screenOffsetFactor);
			
			Ray ray = Camera.main.ScreenPointToRay(eventData.position);
			RaycastHit hit;

			// The first ray hits only the Ground layer, to find the cell under the pointer.
			int inds = 1 << LayerMask.NameToLayer("Ground");
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, inds))
			{
				Vector3 loc = hit.point;
				int x = Mathf.FloorToInt(loc.x);
				int y = Mathf.FloorToInt(loc.z);
				// World x and z become the cell's grid x and y, and height is stored in half
				// units, so a hit at (3.7, 0.6, 5.2) gives cell (3, 5, 1).
				int z = Mathf.RoundToInt(loc.y *2f);
				SetCurrentCell(Cell.GetCell(x,y,z));
			}

			inds = _layerMask;
            // The second ray finds the drop handler under the pointer; on a miss, the previous
            // handler and the highlight stay as they are.
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, inds))
            {
                var sceneDropHandler = hit.collider.gameObject.GetComponentUpwards<ISceneDropHandler>();

                // When the pointer leaves a handler, that handler gets OnDragOut before the new
                // one gets OnDragOver.
                if (_currentSceneDropHandler != null && _currentSceneDropHandler != sceneDropHandler)
                {
                    _currentSceneDropHandler.OnDragOut(eventData);
                    _currentSceneDropHandler = null;
                }

                if (sceneDropHandler != null)
                {
                    sceneDropHandler.OnDragOver(eventData);
                    _currentSceneDropHandler = sceneDropHandler;
                    _manager.Cursor.ToggleHighlight(sceneDropHandler.MayDrop(eventData));
                }
                else
                {
                    _manager.Cursor.ToggleHighlight(false);
                }
            }
        }

		public override void Commit()
		{
			// Runs before CancelInput because HandledDrop reads DragDropManager.ItemBeingDragged,
			// which CancelInput clears.
			CheckSceneDrop();

			_running = false;
			_manager.DestroyCursor();
			_manager.CancelInput();

			ClearArrows();
			CleanUp();
			_messageBus.Publish(new EndDragMessage(this));
		}

		public override void Cancel()
		{
			// Same teardown as Commit but skips the drop check, so no drop is offered and no
			// not-found message is published.
			_running = false;
			_manager.DestroyCursor();
			_manager.CancelInput();

			ClearArrows();
			CleanUp();
			_messageBus.Publish(new EndDragMessage(this));
		}

		protected virtual void CleanUp()
		{
		}

		public override void SetCurrentCell(Cell cell)
		{
			// Ignored once the drag has stopped; OnCellChanged fires only when the cell object
			// differs by reference, not on every drag event.
			if(_running)
			{
				bool changed = !ReferenceEquals(_currentCell, cell);
				_currentCell = cell;

				if(changed)
				{
					OnCellChanged(cell);
				}
			}
		}

		protected virtual void OnCellChanged(Cell cell)
		{            
		}

		public override void OnClicked(Cell cell)
		{
		}

        public override void OnEndDrag(PointerEventData eventData)
        {
            // Stored so CheckSceneDrop can raycast from the release position during Commit.
            _draggedEventData = eventData;
			_manager.InputManager.StopInputMode( Core.Game.Input.InputModeStop.Commit);
			_running = false;
			ClearArrows();
        }

        public override void SetDown(bool down, Cell cell, GameEntity entity)
		{
		}

		protected void CheckSceneDrop()
		{
			// With no recorded release or no UI element under the pointer, it returns without
			// publishing NoDropTargetFoundMessage.
			if (_draggedEventData == null || _draggedEventData.pointerEnter == null)
				return;
			
			Ray ray = Camera.main.ScreenPointToRay(_draggedEventData.position);
			
			RaycastHit hit;
			bool handled = false;
            // A miss counts as an unhandled drop and publishes the not-found message.
            if (!Physics.Raycast(ray, out hit, Mathf.Infinity, _layerMask))
            {
                HandledDrop(handled);
                return;
            }

			var sceneDropHandler = hit.collider.gameObject.GetComponentUpwards<ISceneDropHandler>();

            if (sceneDropHandler != null)
            {
                // The handler's return value decides whether the drop counts as handled; with no
                // handler it stays false.
                handled = sceneDropHandler.OnDrop(_draggedEventData);
            }

            HandledDrop(handled);
        }

        private void HandledDrop(bool handled)
        {
            if (!handled)
            {
                var message = GetErrorMessage();

                _messageBus.Publish(new NoDropTargetFoundMessage(this, DragDropManager.ItemBeingDragged, message));
            }
        }

        /// <summary>
        /// Subclasses override this to change the text sent with NoDropTargetFoundMessage.
        /// </summary>
        protected virtual string GetErrorMessage()
        {
            return Loca.Get("popup_discard_inventory_item_text");
        }
    }
}
