/*
 * Message requesting that a context menu of the given Type be shown for a game entity; the config
 * is optional and stays null when omitted, and all three values are read-only after construction.
 */
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
	public class ShowContextMenuMessage : MessageBase
	{
		public ShowContextMenuMessage(object sender, Type contextMenu, GameEntity entity, IContextMenuConfig config = null ) : base(sender)
		{
			ContextMenu = contextMenu;
			Entity = entity;
			Config = config;
		}

		public IContextMenuConfig Config { get; private set; }
		public Type ContextMenu { get; private set; }
		public GameEntity Entity { get; private set; }
	}
}
