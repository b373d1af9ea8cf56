/*
 * Bus message announcing a finished dialogue. DialogueManager publishes it from FinishDialogue
 * without a provider, so DialogueProvider is null in those messages.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Dialogues.Messages
{
    public class DialogueFinishedMessage : MessageBase
    {
        /// <summary>
        /// The provider is optional and defaults to null.
        /// </summary>
        public DialogueFinishedMessage(object sender,
			IDialogueTemplate dialogue,
			IDialogueProvider dialogueProvider = null) : base(sender)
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
