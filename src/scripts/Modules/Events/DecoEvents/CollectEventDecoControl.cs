/*
 * Drag interaction for collecting event decoration currency by sweeping the cursor: a
 * CollectEventDecoPin hands out a CollectEventDecoControl as its drag control, and that control
 * creates a CollectEventDecoInputMode. The mode shows a hint on Start; while dragging, it moves
 * the drag onto its cursor icon and clicks any CollectEventDecoPin under the pointer. Commit and
 * Cancel hide the hint and make the icon raycastable again.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Modules.Events.Messages;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Events.DecoEvents {
	public class CollectEventDecoControl : DragDropControle {
		public CollectEventDecoControl(object draggedObject) : base(draggedObject) {
			ShouldScrollAtBorder = true;
		}

		public override DragDropInputMode CreateInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image icon) {
			return new CollectEventDecoInputMode(manager, messageBus, draggedObject, icon, this);
		}
	}

	public class CollectEventDecoInputMode : DragDropDragMode {
		public CollectEventDecoInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image cursor, CollectEventDecoControl controle) : base(manager, messageBus, draggedObject, cursor, controle) {
		}

		public override void Start() {
			base.Start();

			// hint
			_messageBus.Publish(new ShowHintMessage(this, new HintConfig("hint_collect_event_deco", Loca.Get("hint_collect_event_deco"))));
			// Turned off so raycasts pass through the icon to the pins beneath it; Commit and
			// Cancel turn it back on.
			_cursorIcon.raycastTarget = false;
		}

		public override void OnDrag(PointerEventData eventData) {
			// manipulate eventData to be the cursor icon
			if(eventData.pointerDrag != _cursorIcon.gameObject) {
				ExecuteEvents.Execute(eventData.pointerDrag, eventData, ExecuteEvents.endDragHandler);
				eventData.pointerDrag = _cursorIcon.gameObject; // as our cursorIcon is under cursor it will receive OnDrag from now on
				ExecuteEvents.Execute(_cursorIcon.gameObject, eventData, ExecuteEvents.beginDragHandler);
			}

			// On each drag event, the first CollectEventDecoPin found in the hovered UI object or
			// its children is clicked, so sweeping across pins collects them one after another.
			if(eventData.pointerEnter != null && eventData.pointerEnter.transform is RectTransform) {
				CollectEventDecoPin target = eventData.pointerEnter.GetComponentInChildren<CollectEventDecoPin>();
				if(target != null) {
					target.OnClick();
				}
			}

			base.OnDrag(eventData);
		}

		public override void OnEndDrag(PointerEventData eventData) {
			// Only an end-drag on the cursor icon ends the mode; end-drag events for any other
			// object are ignored.
			if(eventData.pointerDrag == _cursorIcon.gameObject) {
				base.OnEndDrag(eventData);
			}
		}

		public override void Commit() {
			base.Commit();
			_messageBus.Publish(new HideHintMessage(this, "hint_collect_event_deco"));
			_cursorIcon.raycastTarget = true;
		}

		public override void Cancel() {
			base.Cancel();
			_messageBus.Publish(new HideHintMessage(this, "hint_collect_event_deco"));
			_cursorIcon.raycastTarget = true;
		}

		public override void SetDown(bool down, Cell cell, GameEntity entity) {
			base.SetDown(down, cell, entity);
			if(down) {
				_cursorIcon.rectTransform.position = WorldGUIUtils.MousePosition("UI_Ingame");
				EventSystem.current.SetSelectedGameObject(_cursorIcon.gameObject);
			}
		}
	}

	public class CollectEventDecoPin : Pin, IDragObjectDataProvider {
		public DragDropControle DragControle {
			get { return new CollectEventDecoControl(this); }
		}

		public DragCursorType DragCursorType {
			get { return DragCursorType.CleanGarbage; }
		}

		public Transform DragObjectPosition {
			get { return transform; }
		}

		public object DragSource {
			get { return this; }
		}
		public bool MayDrag {
			get { return true; }
		}
		public Sprite Sprite {
			get { return IconUtils.GetIcon(Config.IconName); }
		}
	}
}
