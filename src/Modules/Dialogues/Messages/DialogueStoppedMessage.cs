/*
 * Bus message naming the dialogue that stopped, the provider it came from and the speaker entity.
 * All three values are fixed in the constructor, and the private setters keep subscribers from
 * changing them.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Dialogues.Messages
{
    public class DialogueStoppedMessage : MessageBase
    {
        public DialogueStoppedMessage(object sender,
			IDialogueTemplate dialogue,
			IDialogueProvider dialogueProvider,
			GameEntity speaker) : base(sender)
        {
            Dialogue = dialogue;
            DialogueProvider = dialogueProvider;
            Speaker = speaker;
        }

        #region public properties

        public IDialogueTemplate Dialogue
        {
            get;
            private set;
        }

		public IDialogueProvider DialogueProvider
		{
			get;
			private set;
		}

        public GameEntity Speaker
        {
            get;
            private set;
        }

        #endregion
    }
}
