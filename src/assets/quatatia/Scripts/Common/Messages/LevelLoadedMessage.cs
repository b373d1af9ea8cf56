/*
 * Carries a Unity GameObject for the level as a public readonly field, set at construction.
 */
using GalsaNia.Core.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Messages
{
	public class LevelLoadedMessage : MessageBase
	{
		public readonly GameObject Level;

		public LevelLoadedMessage(object sender, GameObject level) : base(sender)
		{
			Level = level;
		}
	}
}
