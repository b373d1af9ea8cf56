/*
 * A pin that is also a drag source. Dragging it creates a new WaterPlantControl with the pin
 * itself as the dragged object, which is what DecorationWaterModule.HandleDragOver checks for. It
 * can always be dragged, uses the watering-plant cursor type, and is placed at its own transform.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Modules.Pins;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Decoration.Plants {

	public class WaterPlantPin : Pin, IDragObjectDataProvider {

		public WaterPlantPin() { }

		#region IDragObjectDataProvider implementation
		public DragDropControle DragControle {
			get {
				// Each read of this property builds a new control instance.
				return new WaterPlantControl(this);
			}
		}
		public DragCursorType DragCursorType {
			get {
				return DragCursorType.WaterPlant;
			}
		}
		public Transform DragObjectPosition {
			get {
				return this.transform;
			}
		}
		public object DragSource {
			get {
				return this;
			}
		}
		public bool MayDrag {
			get {
				return true;
			}
		}
		public Sprite Sprite {
			get {
				return IconUtils.GetIcon("giessen_gespiegelt");
			}
		}
		#endregion
	}
}
