/*
 * Supplies what a drag needs: a sprite, the source object, a position transform, the drag control,
 * a cursor type and whether dragging is allowed.
 */
using UnityEngine;
using GalsaNia.Quatatia.Input.DragDrop;

namespace GalsaNia.Scripts.UI
{
	public interface IDragObjectDataProvider
	{
		Sprite Sprite { get; }

		object DragSource  { get; }

		Transform DragObjectPosition { get; }

		DragDropControle DragControle { get; }
		DragCursorType DragCursorType { get; }
		bool MayDrag { get; }
	}
}
