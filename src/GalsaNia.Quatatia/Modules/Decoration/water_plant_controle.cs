/*
 * Drag-and-drop handling for the watering can. WaterPlantControl creates a WaterPlantInputMode.
 * When the mode starts, it shows a hint and stops the cursor icon from taking raycasts; Commit and
 * Cancel hide the hint and turn raycasting back on. While dragging, the drag is handed over to the
 * cursor icon, and any WaterPlantPin under the pointer is clicked, so one sweep can reach several
 * pins.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Core.Messages;
using UnityEngine;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Hints;
using UnityEngine.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Warehouse;
using UnityEngine.EventSystems;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;
using GalsaNia.Quatatia.Modules.Decoration.Plants;

namespace GalsaNia.Quatatia.Modules.Decoration {

	public class WaterPlantControl : DragDropControle {
		public WaterPlantControl(object draggedObject) : base(draggedObject) {
			ShouldScrollAtBorder = true;
		}

		#region DragDropControle implementation
		public override DragDropInputMode CreateInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image icon) {
			return new WaterPlantInputMode(manager, messageBus, draggedObject, icon, this);
		}
		#endregion
	}

	public class WaterPlantInputMode : DragDropDragMode {

		public WaterPlantInputMode(DragDropManager manager, IMessageBus messageBus, object draggedObject, Image cursor, WaterPlantControl controle) :
		base(manager, messageBus, draggedObject, cursor, controle){ }

		#region implemented abstract members of DragDropInputMode
		public override void Start() {
			base.Start();
			_messageBus.Publish(new ShowHintMessage(this, new HintConfig("hint_water_plant", Loca.Get("hint_water_plant"), null)));
			// If the cursor image took raycasts, it would be the pointerEnter object itself, and
			// OnDrag could not find a pin beneath it.
			_cursorIcon.raycastTarget = false;
		}
			
		public override void OnDrag(PointerEventData eventData) {
			// When the drag began on another object, that object gets an end-drag and the cursor
			// icon gets a begin-drag. All later drag events then go to the cursor icon.
			if (eventData.pointerDrag != _cursorIcon.gameObject) {
				// Send OnEndDrag to dragstart object
				ExecuteEvents.Execute (eventData.pointerDrag, eventData, ExecuteEvents.endDragHandler);
				
				// Simulate OnBeginDrag to this object
				eventData.pointerDrag = _cursorIcon.gameObject;
				ExecuteEvents.Execute (_cursorIcon.gameObject, eventData, ExecuteEvents.beginDragHandler); 
			}

			// Only UI objects with a RectTransform are checked. The pin is searched for among the
			// entered object's children as well as the object itself.
			if (eventData.pointerEnter != null && eventData.pointerEnter.transform is RectTransform) {
				WaterPlantPin pin = eventData.pointerEnter.GetComponentInChildren<WaterPlantPin> ();
				if (pin != null) {
					// This is called on every drag event while the pointer stays over the pin, not
					// only when the pointer first enters it.
					pin.OnClick();
				}
			}
			
			base.OnDrag(eventData);
		}
			
		public override void OnEndDrag(PointerEventData eventData)
		{
			// End-drag events sent to the original drag source during the handover in OnDrag are
			// ignored, so only the cursor icon's own end-drag finishes the mode.
			if (eventData.pointerDrag == _cursorIcon.gameObject)
				base.OnEndDrag (eventData);
		}

		public override void Commit(){
			base.Commit();
			_messageBus.Publish(new HideHintMessage(this, "hint_water_plant"));
			_cursorIcon.raycastTarget = true;
		}
		public override void Cancel(){
			base.Cancel();
			_messageBus.Publish(new HideHintMessage(this, "hint_water_plant"));
			_cursorIcon.raycastTarget = true;
		}
		public override void SetDown(bool down, Cell cell, GameEntity entity){
			base.SetDown(down, cell, entity);
			if (down) {
				// When pressed down, the cursor icon jumps to the mouse position in the
				// "UI_Ingame" space and becomes the selected object in the event system.
				_cursorIcon.rectTransform.position = WorldGUIUtils.MousePosition("UI_Ingame");
				UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject (_cursorIcon.gameObject);
			}
		}
		#endregion
	}
}
