namespace GalsaNia.Quatatia.Input.ContextMenu
{
	/// <summary>
	/// OnClosed is a delegate property, not an event, so assigning with = drops handlers added with
	/// +=.
	/// </summary>
	public delegate void ContextMenuClosed();

	/// <summary>
	/// Interface wich is used to configure the context menu and its buttons inside context menu factory methodes
	/// </summary>
	public interface IContextMenuConfig
	{
		/// <summary>
		///  This event is invoked when the context menu is closed
		/// </summary>
		///	<example>	
		/// config.OnClosed += (somecall);
		/// </example>
		ContextMenuClosed OnClosed { get; set; }
	}

}
