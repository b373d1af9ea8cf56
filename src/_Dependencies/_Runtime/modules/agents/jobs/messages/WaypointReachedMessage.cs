/*
 * Message carrying the entity that reached a waypoint and the waypoint's identifier, along with
 * the sender passed to MessageBase; both values are read-only after construction.
 */
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Agents.Jobs.Messages
{
	public class WaypointReachedMessage : Core.Messages.MessageBase
	{
		public WaypointReachedMessage(object sender, GameEntity entity, string waypointIdentifier) : base(sender)
		{
			WaypointIdentifier = waypointIdentifier;
			Entity = entity;
		}

		public string WaypointIdentifier { get; private set; }
		public GameEntity Entity { get; private set; }
	}
}
