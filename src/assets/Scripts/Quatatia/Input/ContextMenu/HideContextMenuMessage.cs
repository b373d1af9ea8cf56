/*
 * Message asking to hide a context menu; the optional menu Type stays null when the sender names
 * none.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
	public class HideContextMenuMessage : MessageBase
	{
		public HideContextMenuMessage(object sender, Type contextMenu = null) : base(sender)
		{
			ContextMenu = contextMenu;
		}

		public Type ContextMenu { get; private set; }
	}
}
