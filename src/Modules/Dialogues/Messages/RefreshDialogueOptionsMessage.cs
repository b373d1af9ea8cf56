/*
 * Bus message carrying a set of dialogue texts and the provider they belong to, both fixed at
 * construction.
 */
using GalsaNia.Core.Messages;
using System.Collections.Generic;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Dialogues.Messages
{
    public class RefreshDialogueOptionsMessage : MessageBase
    {
        public RefreshDialogueOptionsMessage(object sender, IEnumerable<IDialogueText> dialogueTexts, IDialogueProvider dialogueProvider) : base(sender)
        {
            DialogueTexts = dialogueTexts;
            DialogueProvider = dialogueProvider;
        }

        #region public properties

        /// <summary>
        /// The sequence is kept as passed, not copied, so a lazily evaluated sequence runs again
        /// each time a subscriber enumerates it.
        /// </summary>
        public IEnumerable<IDialogueText> DialogueTexts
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
