/*
 * Bus message carrying a dialogue text and its owner entity. Unlike the other dialogue messages,
 * DialogueText has a public setter, so the text can be replaced after construction while Owner
 * stays fixed.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Dialogues.Messages
{
    public class StartDialogueMessage : MessageBase
    {
        public StartDialogueMessage(object sender,
			IDialogueText dialogueText,
			GameEntity owner) : base(sender)
        {
            Owner = owner;
            DialogueText = dialogueText;
        }

        #region public properties

        public IDialogueText DialogueText
        {
            get;
            set;
        }

        public GameEntity Owner
        {
            get;
            private set;
        }

        #endregion
    }
}
