/*
 * Message carrying a requested visibility for a context menu, plus an optional menu Type that is
 * null when not given; both are fixed at construction.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
	public class SetContextMenuVisibilityMessage : MessageBase
	{
		public SetContextMenuVisibilityMessage(object sender, bool visible, Type contextMenu = null) : base(sender)
		{
			ContextMenu = contextMenu;
			Visible = visible;
		}

		public Type ContextMenu { get; private set; }
		public bool Visible { get; private set; }
	}
}
