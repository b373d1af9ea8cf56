/*
 * Bus message asking for the tool animation to play; PlayerAfterEquip holds the playAfterEquip
 * flag, which defaults to false.
 */
using GalsaNia.Core.Messages;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace GalsaNia.Quatatia.User.Messages
{
	public class PlayToolAnimationMessage : MessageBase
	{
		public PlayToolAnimationMessage (object sender, bool playAfterEquip = false) : base (sender)
		{
			PlayerAfterEquip = playAfterEquip;
		}

		public bool PlayerAfterEquip { get; private set; }
	}
}
