/*
 * Published by VisitorBalloonModule when a child receives a balloon. It carries the child's cell
 * world position and the child entity, which BalloonGame removes from ToFind.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Minigames.Balloon
{
	public class BalloonReceivedMessage : MessageBase
	{
		public BalloonReceivedMessage(object sender, Vector3 worldPos, GameEntity obj)
			: base(sender)
		{
			WorldPos = worldPos;
			Child = obj;
		}

		public Vector3 WorldPos { get; private set; }

		public GameEntity Child { get; internal set; }
	}
}
