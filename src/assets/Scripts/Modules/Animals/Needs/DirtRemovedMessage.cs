/*
 * Carries the world position of a cleaned dirt patch; EnclosureCareUI uses it to place XP effects
 * and advance progress.
 */
using UnityEngine;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Care
{
    public class DirtRemovedMessage : MessageBase
	{
		public DirtRemovedMessage(object sender, Vector3 worldPosition) : base(sender) {
			WorldPosition = worldPosition;
		}

		public Vector3 WorldPosition
		{
			get; private set;
		}
	}
}
