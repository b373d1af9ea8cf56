namespace GalsaNia.Quatatia.Input.ContextMenu
{
	using System;

	/// <summary>
	/// Basic principal implemention for providing contextMenu. Enables the user to get the ContextMenu logic without breaking its free
	/// inheritance structer. Will be extended with more specific methods
	/// </summary>
	public interface IContextMenuProvider
	{
		/// <summary>
		/// Gets or sets a value indicating whether this context menu provider avoids opening a new context menu 
		/// if it is already handled.
		/// if it is not already handled, sets it to handled for this roots context menu lifetimecycle
		/// </summary>
		bool AvoidContextMenuWhenHandled {get;}

		/// <summary>
		/// Returns the type of the provided context menu metod
		/// </summary>
		Type ContextMenu { get; }
	} 
}
