/*
 * Published by DialoguePlayer.StartDialogue, with the player as both sender and payload, before
 * the first text is shown.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Dialogues;

namespace GalsaNia.Quatatia.Modules.Dialogues.Messages
{
		public class DialoguePlayerStartedMessage : MessageBase
		{
			public DialoguePlayerStartedMessage(object sender, DialoguePlayer player) : base(sender)
			{
				Player = player;
			}
			#region public properties
			public DialoguePlayer Player
			{
				get;
				private set;
			}
			#endregion
		}
}
