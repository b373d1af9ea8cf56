/*
 * Gives a game entity a speaker colour and name for dialogues and ties the module's lifetime to
 * the dialogue manager's speaker registry. The constructor registers the instance and Dispose
 * removes it, so a disposed module is no longer returned by name lookups.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Dialogues.EntityModules
{
    public class DialogueSpeakerModule : IDialogueSpeaker, IGameEntityModule, System.IDisposable
    {
        private IDialogueManager _dialogueManager;

        public DialogueSpeakerModule(Color color, SpeakerName name, IDialogueManager dialogueManager)
        {
            SpeakerColor = color;
            SpeakerName = name;
            _dialogueManager = dialogueManager;

            // Registration happens before Owner is assigned, so the manager can return this
            // speaker by name while Owner is still null.
            _dialogueManager.RegisterDialogueSpeaker(this);
        }

        #region IGameEntityModule
        /// <summary>
        /// DialogueDebugText reads Owner to label the speaker and handles it being null.
        /// </summary>
        public GameEntity Owner { get; set; }
        #endregion

        #region IDialogueSpeaker
        public Color SpeakerColor
        {
            get;
            private set;
        }

        public SpeakerName SpeakerName { 
            get; 
            private set; 
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            _dialogueManager.DeregisterDialogueSpeaker(this);
        }
        #endregion
    }
}
