/*
 * Dialogue contract: it looks up templates by id, starts a dialogue from a text, keeps speakers
 * through register and deregister calls, and resolves them by SpeakerName. It records finished
 * dialogues by id and raises OnDialogueFinished with the dialogue template.
 */
namespace GalsaNia.Quatatia.Modules.Dialogues
{
	using GalsaNia.Quatatia.Modules.Mongo;
	using UnityEngine;

	public interface IDialogueManager
	{
		bool DialoguesBlocked { get; }

		IDialogueTemplate GetDialogueById(string id);

		bool InDialogue { get; }

		void StartDialogue(IDialogueText text);

		/// <summary>
		/// Pairs with DeregisterDialogueSpeaker; GetSpeaker looks speakers up by SpeakerName.
		/// </summary>
		void RegisterDialogueSpeaker(IDialogueSpeaker provider);

		void DeregisterDialogueSpeaker(IDialogueSpeaker provider);
		
		IDialogueSpeaker GetSpeaker(SpeakerName name);
		
		Camera DialogueCamera {get;}

		event DialogueStateChanged OnDialogueFinished;

		bool IsDialogueFinished (string id);


		void AddFinishedDialogue (string id);

		DialoguePlayer DialoguePlayer { get; }
	}
}
