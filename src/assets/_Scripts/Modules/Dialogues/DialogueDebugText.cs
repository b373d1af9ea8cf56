/*
 * Builds a running text log of one DialoguePlayer's activity for debugging. The constructor
 * subscribes to all five of the player's events, and each handler appends a bracketed tag to a
 * single string that starts with a header line. GetDebugText returns everything appended so far.
 * The handlers are never unsubscribed, so the log keeps growing for as long as the player raises
 * events.
 */
using GalsaNia.Quatatia.Modules.Dialogues.EntityModules;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Dialogues
{
    public class DialogueDebugText
    {
        private DialoguePlayer _player;
        private string _debugString = "-------------------------------\nBeginning New Player:\n";

        public DialogueDebugText(DialoguePlayer player)
        {
            _player = player;
            _player.OnNewTextStarted += OnNewTextStarted;
            _player.OnSpeakerChanged += OnSpeakerChanged;
            _player.OnDialogueCanceled += OnDialogueCanceled;
            _player.OnDialogueFinished += OnDialogueFinished;
            _player.OnDialogueStopped += OnDialogueStopped;
        }

        public DialoguePlayer Player { get { return _player; } }

        private void OnDialogueCanceled(IDialogueTemplate dialogue)
        {
            _debugString += "[Canceled]";
        }

        /// <summary>
        /// StopDialogue raises this before the canceled or finished event, so one stop logs
        /// [Stopped]-&gt;, a line break, then [Canceled] or [Finished], and the next entry
        /// continues on that same line.
        /// </summary>
        private void OnDialogueStopped(IDialogueTemplate dialogue)
        {
            _debugString += "[Stopped]->\n";
        }

        private void OnDialogueFinished(IDialogueTemplate dialogue)
        {
            _debugString += "[Finished]";
        }

        /// <summary>
        /// Any speaker that is not a DialogueSpeakerModule, including null and plain
        /// DialogueSpeaker instances, logs as [No Speaker]. For a module that has an owner, the
        /// GameObjectDefinition type is used first, then the provider name if the module also
        /// implements IDialogueProvider.
        /// </summary>
        private void OnSpeakerChanged(IDialogueSpeaker s, SpeakerPosition pos)
        {
            string debugString = "[No Speaker]";

            DialogueSpeakerModule module = s as DialogueSpeakerModule;
            if (module != null)
            {
                debugString = "[new speaker: ";
                if (module.Owner != null)
                {
                    if (module.Owner.HasModule<GameObjectDefinition>())
                    {
                        debugString += module.Owner.GetModule<GameObjectDefinition>().type;
                    }
                    else if (module is IDialogueProvider)
                    {
                        debugString += (module as IDialogueProvider).DialogueProviderName;
                    }
                    else debugString += " Is undefined";
                }
                else
                    debugString += " Has no Owner";

                debugString += "]";
            }
            debugString += "->\n";

            _debugString += debugString;
        }

        /// <summary>
        /// A template with a null Id keeps the label No Id, and a text with no template logs No
        /// Template.
        /// </summary>
        private void OnNewTextStarted(IDialogueText text)
        {
            string id = "No Id";
            if (text.DialogueTemplate != null)
            {
                if (text.DialogueTemplate.Id != null)
                {
                    id = text.DialogueTemplate.Id.Value;
                }
            }
            else
                id = "No Template";

            _debugString += "[starting: " + id + "|" + text.text + "]->\n";
        }

        public string GetDebugText()
        {
            return _debugString;
        }
    }
}
