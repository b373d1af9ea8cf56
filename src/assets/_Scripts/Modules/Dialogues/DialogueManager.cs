/*
 * Central dialogue service. It queues dialogue texts, adds itself to the UI manager's queue for
 * each one, and plays a text through a fresh DialoguePlayer when the UI manager calls ShowNext. It
 * also keeps a registry of speakers for name lookup, seeded with the static config speakers at
 * construction, the dialogue templates loaded by a template request, and the finished-dialogue ids
 * loaded from the user at initialization. When a player finishes, FinishDialogue publishes a bus
 * message, clears InDialogue, raises OnDialogueFinished and tells the UI manager the element is
 * gone. InitializeSelf must run before IsDialogueFinished or AddFinishedDialogue, because it
 * creates the finished-id list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Dialogues.EntityModules;
using GalsaNia.Quatatia.Modules.Dialogues.Messages;
using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Dialogues.Commands;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Dialogues.DataTransfer;
using GalsaNia.Quatatia.Modules.UIManagement;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Dialogues
{
    public class DialogueManager : InitializableService, IDialogueManager, ITemplateRequester, IUIProvider
    {
        public event DialogueStateChanged OnDialogueFinished;

        private Camera _camera;
        private DialoguePlayer _dialoguePlayer;
        private List<VODialogueTemplate> _dialogues;

        private List<string> _finishedDialogueIds;

        /// <summary>
        /// Because this is a set, registering the same speaker twice keeps one entry. When several
        /// speakers share a name, lookup returns whichever one the set yields first.
        /// </summary>
        private HashSet<IDialogueSpeaker> _speaker = new HashSet<IDialogueSpeaker>();
        /// <summary>
        /// Texts wait here between StartDialogue and ShowNext. One UI queue entry is added per
        /// text, and each ShowNext call takes one text out.
        /// </summary>
        private Queue<IDialogueText> _dialogueQueue = new Queue<IDialogueText>();

        private IUIManager _uiManager;
        private IInputManager _input;

        public DialogueManager(IMessageBus messageBus, IUIManager uiManager, IInputManager input) : base(messageBus)
        {
            // Registers the static base and alternative speakers before any entity module adds its
            // own.
            DialogueSpeakerConfig.RegisterSpeakers(this);
            _uiManager = uiManager;
            _input = input;
        }

        /// <summary>
        /// True whenever the input manager is not in its default mode. ShowNext then leaves the
        /// queue untouched and returns false.
        /// </summary>
        public bool DialoguesBlocked
        {
            get
            {
                return !_input.IsDefaultInputMode();
            }
        }

        #region public

        /// <summary>
        /// Gets the Camera which was set as main camera upon player startup.
        /// </summary>
        public Camera DialogueCamera
        {
            get { return _camera; }
        }

        public DialoguePlayer DialoguePlayer
        {
            get { return _dialoguePlayer; }
        }

        public bool InDialogue { get; set; }

        #endregion

        public override int PriorityNum { get { return 3; } }

        #region IDialogueManager

        public void RegisterDialogueSpeaker(IDialogueSpeaker speaker)
        {
            _speaker.Add(speaker);
        }

        public void DeregisterDialogueSpeaker(IDialogueSpeaker speaker)
        {
            _speaker.Remove(speaker);
        }

        public IDialogueSpeaker GetSpeaker(SpeakerName name)
        {
            return _speaker.FirstOrDefault(e => e.SpeakerName == name);
        }

        /// <summary>
        /// _dialogues is set only by the template request callback, so this needs that response to
        /// have arrived. It returns null when no template has the id.
        /// </summary>
        public IDialogueTemplate GetDialogueById(string id)
        {
            return _dialogues.FirstOrDefault(each => each.Id == id);
        }
        #endregion

        #region Helper

        private bool MayInterrupt(IDialogueTemplate NewDialogue)
        {
            return _dialoguePlayer == null || _dialoguePlayer.DialogueFinished;
        }

        /// <summary>
        /// Stops an unfinished player, then swaps in a new one. The old player's handler is removed
        /// before the replacement is created, so a later finish from the old player does not reach
        /// FinishDialogue.
        /// </summary>
        private void ResetPlayer()
        {
            // cancel the running dialogue and deregister get ready for the next
            if (_dialoguePlayer != null && !_dialoguePlayer.DialogueFinished)
            {
                // A text with at least one follow-up is stopped as canceled, which raises only the
                // canceled event, so FinishDialogue does not run. The last text is stopped as
                // finished, which does run FinishDialogue and its UIElementRemoved call.
                _dialoguePlayer.StopDialogue(_dialoguePlayer.CurrentDialogueText != null && _dialoguePlayer.CurrentDialogueText.texts != null && _dialoguePlayer.CurrentDialogueText.texts.Count() >= 1);
            }

            if (_dialoguePlayer != null)
            {
                _dialoguePlayer.OnDialogueFinished -= FinishDialogue;
            }

            _dialoguePlayer = new DialoguePlayer();
            _dialoguePlayer.OnDialogueFinished += FinishDialogue;
        }

        #endregion

        /// <summary>
        /// The text waits in the local queue until the UI manager calls ShowNext for this entry.
        /// </summary>
        public void StartDialogue(IDialogueText text)
        {
            _dialogueQueue.Enqueue(text);
            _uiManager.AddToQueue(this);
        }

        /// <summary>
        /// Called by the UI manager, and index is always 0. A queued text is required, because
        /// Queue.Dequeue throws on an empty queue. The dialogue is recorded as finished as soon as
        /// it starts, not when the player reaches its end.
        /// </summary>
        public bool ShowNext(out int index)
        {
            index = 0;
            if (!DialoguesBlocked)
            {
                var dialogue = _dialogueQueue.Dequeue();
                _camera = Camera.main;
                ResetPlayer();
                // Auto-progressing dialogues leave InDialogue false while they play.
                InDialogue = !dialogue.DialogueTemplate.auto_progress;
                // No owner speaker is passed, so texts whose speaker is Owner play with a null
                // speaker.
                _dialoguePlayer.StartDialogue(dialogue, null);

                DialogueFinishedCommand command = new DialogueFinishedCommand(dialogue.DialogueTemplate);
                command.Execute();

                return true;
            }
            return false;
        }

        #region IInitializable

        protected override void InitializeSelf()
        {
            InDialogue = false;

            // Copies the user's finished ids into a new list, or starts empty if the user has
            // none, so additions here do not change the user response's list.
            _finishedDialogueIds = (ServiceLocator.Instance.GetService<IUserManager>().User as GetUserResponse).FinishedDialogues == null ? new List<string>() : new List<string>((ServiceLocator.Instance.GetService<IUserManager>().User as GetUserResponse).FinishedDialogues);

            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            // Replacing the player stops any unfinished dialogue first and leaves a fresh player
            // subscribed.
            ResetPlayer();
            _dialogueQueue.Clear();
        }

        #endregion

        private void FinishDialogue(IDialogueTemplate dialogue)
        {
            // Only dialogues with an id are announced on the bus. The state reset and UI cleanup
            // below run in either case.
            if (dialogue is IDialogueTemplate && dialogue.Id != null)
            {
                _bus.Publish<DialogueFinishedMessage>(new DialogueFinishedMessage(this, dialogue));
            }
            InDialogue = false;

            if (OnDialogueFinished != null)
            {
                OnDialogueFinished(dialogue);
            }

            _uiManager.UIElementRemoved();
        }

        #region TemplateRequest

        public ITemplateRequest GetRequest()
        {
            return new TemplateRequest<GetDialoguesResponse>(OnGetDialoguesResult, "dialogues", "getDialogues");
        }

        /// <summary>
        /// Replaces the whole template list on every response, whether cached or not.
        /// </summary>
        private void OnGetDialoguesResult(GetDialoguesResponse result, bool cached)
        {
            _dialogues = result.Dialogues;
        }

        #endregion TemplateRequest

        public bool IsDialogueFinished(string id)
        {
            return _finishedDialogueIds.Contains(id);
        }

        /// <summary>
        /// Duplicates are ignored, so each id appears at most once in the list.
        /// </summary>
        public void AddFinishedDialogue(string id)
        {
            if (!_finishedDialogueIds.Contains(id))
            {
                _finishedDialogueIds.Add(id);
            }
        }
    }
}
