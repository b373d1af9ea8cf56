/*
 * Records a dialogue as finished. Executing it adds the dialogue's id to the dialogue manager's
 * finished list, which it finds through the service locator, and its transfer data carries the
 * same id under the key dialogue_id.
 */
using System.Collections.Generic;

using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;

namespace GalsaNia.Quatatia.Modules.Dialogues.Commands
{
    public class DialogueFinishedCommand : AbstractCommand
    {
        private IDialogueTemplate _dialogue;

        public DialogueFinishedCommand(IDialogueTemplate dialogue)
        {
            _dialogue = dialogue;
        }

        public override string CommandName { get { return "dialogueFinished"; } }

        protected override void ExecuteCommand()
        {
            // The manager ignores ids it already holds, so running this twice for one dialogue
            // records it once.
            ServiceLocator.Instance.GetService<IDialogueManager>().AddFinishedDialogue(_dialogue.Id);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("dialogue_id", _dialogue.Id);
        }
    }
}
