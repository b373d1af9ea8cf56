/*
 * Steps through one dialogue, a chain of texts, and reports progress through events. StartDialogue
 * resets the finished flag, announces the player on the message bus and shows the first text. Each
 * ProgressDialogue call marks the current text read and moves on only when that text has exactly
 * one follow-up. StopDialogue ends playback and raises the stopped event, followed by either the
 * canceled or the finished event. SetSpeaker resolves the speaker for each text and compares it
 * with the previous one, so speaker-change events and greeting sounds fire only on a change.
 */
using System;
using System.Linq;
using UnityEngine;

using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Dialogues.EntityModules;
using GalsaNia.Quatatia.Modules.Dialogues.Messages;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Dialogues.DataTransfer;


namespace GalsaNia.Quatatia.Modules.Dialogues
{
    /// <summary>
    /// DialoguePlayer.cs
    /// plays a dialogue text by text and reports speaker and state changes
    /// </summary>
    public class DialoguePlayer
    {
        private IMessageBus _bus;
        private IDialogueText _currentDialogueText;
        private IDialogueManager _dialogueManager;
        private ISoundManager _soundManager;

        private IDialogueSpeaker _currentSpeaker;
        /// <summary>
        /// Kept across StopDialogue. DialogueManager creates a new player for each dialogue, so
        /// comparisons start fresh there.
        /// </summary>
        private IDialogueSpeaker _previousSpeaker;
        /// <summary>
        /// Used for texts whose speaker is Owner, and replaced on every StartDialogue call.
        /// </summary>
        private IDialogueSpeaker _ownerSpeaker;
        /// <summary>
        /// Set by SetSpeaker and read by PlayDialogueSound right after, for the same text.
        /// </summary>
        private bool _isNewSpeaker;

        /// <summary>
        /// Services are resolved once here, so they must already be registered in the service
        /// locator when a player is created.
        /// </summary>
        public DialoguePlayer()
        {
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _dialogueManager = ServiceLocator.Instance.GetService<IDialogueManager>();
            _soundManager = ServiceLocator.Instance.GetService<ISoundManager>();
        }

        #region public

        public IDialogueText CurrentDialogueText
        {
            get { return _currentDialogueText; }
        }

        public bool DialogueFinished
        {
            get;
            private set;
        }

        #region events

        /// <summary>
        /// Triggers when ever the dialogue changes; forwards the new dialogue text
        /// </summary>
        public event DialogueTextStateChanged OnNewTextStarted;

        /// <summary>
        /// Triggers when ever the speaker for one dialogue text has changed; forwards new speaker and SpeakerPosition
        /// </summary>
        public event DialogueSpeakerChanged OnSpeakerChanged;

        public event DialogueStateChanged OnDialogueStopped;

        public event DialogueStateChanged OnDialogueFinished;

        public event DialogueStateChanged OnDialogueCanceled;

        #endregion

        public void StartDialogue(IDialogueText text, IDialogueSpeaker speaker)
        {
            _ownerSpeaker = speaker;

            // Cleared first, so handlers of the started message already see an active player.
            DialogueFinished = false;

            _bus.Publish<DialoguePlayerStartedMessage>(new DialoguePlayerStartedMessage(this, this));

            _currentDialogueText = text;

            // Passing true shows the given text itself instead of looking for its follow-up.
            ProgressDialogue(true);
        }

        /// <summary>
        /// DialogueFinished is set even when there is no current text, in which case no event
        /// fires. StopDialogue(true) raises OnDialogueStopped then OnDialogueCanceled, and
        /// StopDialogue() raises OnDialogueStopped then OnDialogueFinished. The current text is
        /// cleared last, so handlers can still read CurrentDialogueText.
        /// </summary>
        public void StopDialogue(bool canceled = false)
        {
            DialogueFinished = true;

            if (_currentDialogueText == null)
            {
                return;
            }

            if (this.OnDialogueStopped != null)
            {
                this.OnDialogueStopped(_currentDialogueText.DialogueTemplate);
            }

            if (canceled)
            {
                if (this.OnDialogueCanceled != null)
                {
                    OnDialogueCanceled(_currentDialogueText.DialogueTemplate);
                }
            }
            else
            {
                if (this.OnDialogueFinished != null)
                {
                    this.OnDialogueFinished(_currentDialogueText.DialogueTemplate);
                }
            }

            this._currentDialogueText = null;
        }

        /// <summary>
        /// Returns false only when a step after the first finds no single follow-up. The current
        /// text then stays in place and nothing is stopped, so the caller decides when to call
        /// StopDialogue. A requested click sound plays even when there is no next text.
        /// </summary>
        public bool ProgressDialogue(bool initialDialogueText = false, bool playSound = false)
        {
            if (_currentDialogueText != null)
            {
                // On the initial call this marks the first text read as it is shown, and on later
                // calls it marks the text being left.
                _currentDialogueText.read = true;
            }

            if (!initialDialogueText)
            {
                var next = GetNextDialogueText(_currentDialogueText);

                if (playSound)
                {
                    _soundManager.PlaySound("text_click");
                }

                if (next == null)
                {
                    return false;
                }


                _currentDialogueText = next;
            }

            // Null only when StartDialogue was given null, in which case nothing is shown but true
            // is still returned.
            if (_currentDialogueText != null)
            {
                this.SetSpeaker();

                if (this.OnNewTextStarted != null)
                {
                    this.OnNewTextStarted(_currentDialogueText);
                }

                PlayDialogueSound();
            }

            return true;
        }

        private void PlayDialogueSound()
        {
            if (_currentDialogueText == null)
            {
                return;
            }

            if (_isNewSpeaker)
            {
                // The sound name is the text's speaker value followed by _hi.
                _soundManager.PlaySound(_currentDialogueText.speaker + "_hi");
            }
        }

        #endregion

        #region Helpers

        private void SetSpeaker()
        {
            if (_currentDialogueText == null)
            {
                return;
            }

            // Owner texts use the speaker passed to StartDialogue. All other texts are looked up
            // by name in the manager's registry.
            if (_currentDialogueText.speaker == SpeakerName.Owner)
            {
                _currentSpeaker = _ownerSpeaker;
            }
            else
            {
                _currentSpeaker = this._dialogueManager.GetSpeaker(_currentDialogueText.speaker);
            }

            _isNewSpeaker = false;

            // A null speaker always counts as new, so each such text raises OnSpeakerChanged with
            // null. The order of the checks reads _previousSpeaker only when it equals a non-null
            // current speaker. Even for the same object, a change is flagged when the text's
            // speaker value differs from that object's SpeakerName, as with an Owner text.
            if (_currentSpeaker == null || _currentSpeaker != _previousSpeaker || _previousSpeaker.SpeakerName != _currentDialogueText.speaker)
            {
                _isNewSpeaker = true;
            }

            if (this.OnSpeakerChanged != null && _isNewSpeaker)
            {
                this.OnSpeakerChanged(_currentSpeaker, _currentDialogueText.position);
            }

            _previousSpeaker = _currentSpeaker;
        }

        /// <summary>
        /// Returns the follow-up only when exactly one exists, and null for none or several. A text
        /// with two entries in texts therefore ends progression just like one with no entries.
        /// </summary>
        private IDialogueText GetNextDialogueText(IDialogueText currentText)
        {
            if (currentText != null && currentText.texts != null && currentText.texts.Count() > 0)
            {
                if (currentText.texts.Count() == 1) return currentText.texts.First();
            }
            return null;
        }
        #endregion
    }
}
