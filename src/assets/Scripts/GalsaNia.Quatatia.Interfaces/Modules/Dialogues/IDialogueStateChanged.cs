/*
 * Callback types for dialogue events; they receive a text, a template, or a speaker with its
 * position.
 */
namespace GalsaNia.Quatatia.Modules.Dialogues
{
	public delegate void DialogueTextStateChanged(IDialogueText dialogueText);

	public delegate void DialogueStateChanged(IDialogueTemplate dialogue);

	public delegate void DialogueSpeakerChanged(IDialogueSpeaker dialogueSpeaker, SpeakerPosition position);
}
