/*
 * Trigger action that, when executed, publishes a HideContextMenuMessage on the message bus
 * obtained from the service locator. It ignores the global action parameters, so it behaves the
 * same for every caller.
 */
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Core.Service;
using System;
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{

	[Serializable]
	public class HideContextMenuAction : VOAction
	{

		public override void Execute (Dictionary<GlobalActionParam, object> globalActionParams)
		{
			ServiceLocator.Instance.GetService<IMessageBus> ().Publish<HideContextMenuMessage> (new HideContextMenuMessage (this, null));
		}

    }
}
