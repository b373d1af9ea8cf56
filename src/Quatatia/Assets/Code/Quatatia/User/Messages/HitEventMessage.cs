using GalsaNia.Core.Messages;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace GalsaNia.Quatatia.User.Messages
{
	/// <summary>
	/// This message is fired when an user-tool is hit from the actual animation. It's meant to spawn
	/// a tool-hit particle-effect at this position.
	/// </summary>
	public class HitEventMessage : MessageBase
	{
		/// <summary>
		/// Position is where the effect should spawn, and it is fixed once the message is built.
		/// </summary>
		public HitEventMessage (object sender, Vector3 position) : base (sender)
		{
			Position = position;
		}

		public Vector3 Position { get; private set; }
	}
}
