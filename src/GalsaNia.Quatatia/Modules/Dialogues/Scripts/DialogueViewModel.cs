/*
 * Connects a DialoguePlayer to a left and a right DialogueBubble. Init(player) subscribes to the
 * player's text, speaker and stop events. Each new text enables the controls and shows the bubble
 * for its side while hiding the other, and speaker changes go to the bubble on that side. When a
 * bubble is clicked after its text is complete, ProgressDialogue asks the player to advance, and
 * hides everything and stops the player if it cannot. A stop event for the current template hides
 * the bubbles, unsubscribes and drops the player.
 */
namespace GalsaNia.Quatatia.Modules.Dialogues.Scripts
{
	using System.Linq;
	using UnityEngine;
	using GalsaNia.Quatatia.Input.ContextMenu;

	public class DialogueViewModel : ViewModelBehavior
	{
		public GameObject ClickArea;
		public GameObject SkipButton;
		public DialogueBubble LeftDialogueBubble;
		public DialogueBubble RightDialogueBubble;
		
		private IDialogueManager _dialogueManager;

		private DialoguePlayer _player;

		protected override void Init()
		{
			base.Init();

			AddSubscribtionForCleanup(_bus.Subscribe<GalsaNia.Core.Application.DeInitializeApplicationMessage>(OnDeInit));
			AddSubscribtionForCleanup(_bus.Subscribe<GalsaNia.Quatatia.Modules.Dialogues.Messages.DialoguePlayerStartedMessage>(OnDialoguePlayerStarted));
		
			_dialogueManager = _serviceLocator.GetService<IDialogueManager>();
		}

		private void OnDialoguePlayerStarted(GalsaNia.Quatatia.Modules.Dialogues.Messages.DialoguePlayerStartedMessage msg)
		{
			Init(msg.Player);
		}

		protected override void DeInit()
		{
			base.DeInit();

			// The player is null here if OnDialogueStopped already unsubscribed.
			if (_player != null)
			{
				_player.OnNewTextStarted -= OnNewDialogueStarted;
				_player.OnSpeakerChanged -= OnSpeakerChanged;
				_player.OnDialogueStopped -= OnDialogueStopped;
			}
		}

		public void Init(DialoguePlayer player)
		{
			_player = player;
			_player.OnNewTextStarted += OnNewDialogueStarted;
			_player.OnSpeakerChanged += OnSpeakerChanged;
			_player.OnDialogueStopped += OnDialogueStopped;
		}

		private void OnDeInit(GalsaNia.Core.Application.DeInitializeApplicationMessage msg)
		{
			SetBubbleEnabled(false);
		}

		public void StopDialogue()
		{
			SetBubbleEnabled(false);
		}

		public bool IsPlaying()
		{
			// A bound player and at least one active bubble are both required.
			return _player != null && (LeftDialogueBubble.gameObject.activeInHierarchy || RightDialogueBubble.gameObject.activeInHierarchy);
		}

		public void ProgressDialogue(bool clicked = false)
		{
			// When the player has nothing further, bubbles are hidden first. The stop flag is true
			// only if the current text has more than one child text.
			if (!_player.ProgressDialogue(false, clicked))
			{
				StopDialogue();
				_player.StopDialogue(_player.CurrentDialogueText != null && _player.CurrentDialogueText.texts != null && _player.CurrentDialogueText.texts.Count() > 1);
			}
		}

		private void OnSpeakerChanged(IDialogueSpeaker speaker, SpeakerPosition position)
		{
			if (position == SpeakerPosition.left)
			{
				LeftDialogueBubble.UpdateSpeaker(speaker);
			}
			else
			{
				RightDialogueBubble.UpdateSpeaker(speaker);
			}
		}

		private void OnDialogueStopped(IDialogueTemplate dialogue)
		{
			// Stop events for any other template are ignored.
			if (dialogue != _player.CurrentDialogueText.DialogueTemplate) return;

			// Runs before the player is cleared, because SetBubbleEnabled reads the player's
			// template.
			SetBubbleEnabled(false);
			_player.OnNewTextStarted -= OnNewDialogueStarted;
			_player.OnSpeakerChanged -= OnSpeakerChanged;
			_player.OnDialogueStopped -= OnDialogueStopped;
			_player = null;
		}

		private void SetBubbleEnabled(bool enabled)
		{
			if (ClickArea != null && _player != null && _player.CurrentDialogueText != null && _player.CurrentDialogueText.DialogueTemplate != null)
			{
				// The click area is shown only when enabling a non-auto-progress dialogue. Without
				// a player or template it is left as it is.
				ClickArea.SetActive(!_player.CurrentDialogueText.DialogueTemplate.auto_progress ? enabled : false);
			}

			if (SkipButton != null)
			{
				SkipButton.SetActive(enabled);
			}

			// Enabling shows no bubble here; OnNewDialogueStarted activates the correct side.
			if (!enabled)
			{
				LeftDialogueBubble.Hide();
				RightDialogueBubble.Hide();
			}
		}

		private void OnNewDialogueStarted(IDialogueText dialogueText)
		{
			SetBubbleEnabled(true);

			if (dialogueText.position == SpeakerPosition.left)
			{
				RightDialogueBubble.gameObject.SetActive(false);
				LeftDialogueBubble.gameObject.SetActive(true);
				LeftDialogueBubble.DisplayText(dialogueText, this);
			}
			else
			{
				LeftDialogueBubble.gameObject.SetActive(false);
				RightDialogueBubble.gameObject.SetActive(true);
				RightDialogueBubble.DisplayText(dialogueText, this);
			}
		}
		
		public void OnSkipDialogue()
		{
			// Nothing is hidden here. That happens in OnDialogueStopped if the player raises its
			// stop event for the current template.
			_player.StopDialogue(false);
		}
	}
}
