/*
 * Bus message pairing a dialogue template with the provider it belongs to. Both are fixed at
 * construction and read-only to subscribers.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Dialogues.Messages
{
    public class DialogueAddedMessage : MessageBase
    {
        public DialogueAddedMessage(object sender,
			IDialogueTemplate dialogue,
			IDialogueProvider dialogueProvider) : base(sender)
        {
            Dialogue = dialogue;
            DialogueProvider = dialogueProvider;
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

        #endregion
    }
}
