/*
 * Two button color choices for context menus: orange and blue.
 */
namespace GalsaNia.Quatatia.Input.ContextMenu
{
	public enum ContextMenuButtonColor
	{
			Orange,
			Blue
	}
}
