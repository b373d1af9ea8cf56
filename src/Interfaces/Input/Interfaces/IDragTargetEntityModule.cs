namespace GalsaNia.Quatatia.Input.DragDrop
{
	using GalsaNia.Core.Game.Entities;

	/// <summary>
	/// draggedObject is untyped; implementations must check its type themselves.
	/// </summary>
	public interface IDragTargetEntityModule : IGameEntityModule
	{
		/// <summary>
		/// Checks if the dragged object can be draggedon the entity that has this module
		/// </summary>
		/// <param name="draggedObject">Object that is being dragged</param>
		bool MayDrop(object draggedObject);
	}
}
