namespace GalsaNia.Quatatia.Input.DragDrop
{
	using UnityEngine.EventSystems;

	/// <summary>
	/// MayDrop and OnDrop return bool while OnDragOver and OnDragOut return void, so only the first
	/// two can refuse a drag or a drop.
	/// </summary>
	public interface ISceneDropHandler
	{
		/// <summary>
		/// Tells the building whether a specific drag type can be dropped into this building. Is called as
		/// soon as a drag starts to determine if entering/hovering over the building should be
		/// visualized.
		/// </summary>
		/// <param name="pointerData">Pointer data.</param>
		bool MayDrop(PointerEventData pointerData);
		
		/// <summary>
		/// Called when a drag is ended over the scene
		/// </summary>
		/// <param name="pointerData">Pointer data.</param>
		bool OnDrop(PointerEventData pointerData);

		/// <summary>
		/// Called when dragging out of the target
		/// </summary>
		/// <param name="_draggedEventData">Dragged data.</param>
		void OnDragOut(PointerEventData _draggedEventData);
		
		/// <summary>
		/// Called when dragging over the target
		/// </summary>
		/// <param name="_draggedEventData">Dragged data.</param>
		void OnDragOver(PointerEventData _draggedEventData);
	}
}
