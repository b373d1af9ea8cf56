/*
 * Minimal context menu config holding only an OnClosed callback, settable after construction.
 */
namespace GalsaNia.Quatatia.Input.ContextMenu
{
	public class ContextMenuBaseConfig : IContextMenuConfig
	{
		public ContextMenuClosed OnClosed { get; set; }
	}
}
