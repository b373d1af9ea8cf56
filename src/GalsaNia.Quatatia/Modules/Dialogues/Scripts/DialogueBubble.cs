/*
 * Shows one speech bubble that types out localized dialogue text one character per timer tick.
 * DisplayText puts the full text into a hidden placeholder and onto a character stack, then starts
 * a coroutine. The coroutine waits a frame so the placeholder has been laid out, records where
 * each wrapped line begins, and starts the timer. OnTimerTick pops characters and inserts a
 * newline at each recorded line start, so the typed text wraps like the full text. A click while
 * typing shows everything at once. A click after that hands control back to the view model's
 * ProgressDialogue.
 */
namespace GalsaNia.Quatatia.Modules.Dialogues.Scripts
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;
	using GalsaNia.Quatatia.Modules.Effects;
	using GalsaNia.Quatatia.Helper;
	using GalsaNia.Quatatia.Services;
	using GalsaNia.Quatatia.Input.ContextMenu;

	public class DialogueBubble : ViewModelBehavior
	{
		private const float BUBBLE_THRESHOLD = 50f;
		private const float BUBBLE_DISAPPEAR_AFTER_SECONDS = .05f;
		/// <summary>
		/// Interval passed to StartTimer, giving one character per tick.
		/// </summary>
		private const float TEXT_SPEED = 0.005f;

		public Text BubbleText;
		public Text PlaceholderText;
		public GameObject ContinueIcon;
		public GameObject Pointer;

		public Image Speaker;
		public Image BubbleBase;
		public Image BubbleArrow;

		public AppearingEffects AppearingEffect;

		private Stack<char> _currentDialogueTextStack;
		private Stack<int> _lineIndexStack;

		/// <summary>
		/// Count of characters typed so far, compared against the recorded line start indices.
		/// </summary>
		private int _stackCounter;

		private DialogueViewModel _vm;
		private IDialogueSpeaker _lastSpeaker;

		private IDialogueText _text;

		private bool _lowMemActive;

		public void Hide()
		{
			StopTimer();

			HidePointer();
			gameObject.SetActive(false);
			Speaker.gameObject.SetActive(false);

			_lastSpeaker = null;
		}

		public void UpdateSpeaker(IDialogueSpeaker speaker)
		{
			if (speaker != null)
			{
				Speaker.gameObject.SetActive(true);

				// The icon key is "char_" plus the lowercased speaker name.
				Speaker.sprite = IconUtils.GetIcon("char_" + speaker.SpeakerName.ToString().ToLower());
				BubbleBase.color = speaker.SpeakerColor;
				BubbleArrow.color = speaker.SpeakerColor;

				// Pops in only when the speaker changes, so consecutive lines from one speaker
				// don't re-animate.
				if (_lastSpeaker != speaker)
				{
					AppearingEffect.PopIn();
				}
			}
			else
			{
				Speaker.gameObject.SetActive(false);
			}

			_lastSpeaker = speaker;
		}

		public void DisplayText(IDialogueText text, DialogueViewModel vm)
		{
			_vm = vm;
			_text = text;

			// When the low-memory preference is "true", the first tick shows the whole text
			// instead of typing it.
			_lowMemActive = PlayerPrefs.HasKey("low_memory_active") && bool.Parse(PlayerPrefs.GetString("low_memory_active"));

			PlaceholderText.text = Loca.Get(text.text);

			_currentDialogueTextStack = new Stack<char>();
			var currentText = Loca.Get(text.text);
			// Pushed in reverse so that Pop yields characters in reading order.
			foreach (var c in currentText.ToCharArray().Reverse())
			{
				_currentDialogueTextStack.Push(c);
			}

			StartCoroutine(FindCharLineIndices());

			BubbleText.text = string.Empty;

			if (ContinueIcon != null)
			{
				ContinueIcon.SetActive(false);
			}
		}

		public void OnClick()
		{
			if (gameObject.activeInHierarchy)
			{
				if (_currentDialogueTextStack != null && _currentDialogueTextStack.Count > 0)
				{
					FinishRunningText();
				}
				else
				{
					if (_text.hide_speaker_when_finished)
					{
						Speaker.gameObject.SetActive(false);
					}

					HidePointer();
					_vm.ProgressDialogue(false);
				}
			}
		}

		public void FinishRunningText()
		{
			// Nulling the stack makes the next tick take the finished branch, which shows the
			// continue icon and stops the timer.
			_currentDialogueTextStack = null;
			BubbleText.text = PlaceholderText.text;

			// Rebuilds at once so the bubble resizes to the full text in this frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate(BubbleBase.transform as RectTransform);
		}

		private IEnumerator FindCharLineIndices()
		{
			_lineIndexStack = new Stack<int>();
			_stackCounter = 0;

			// The placeholder's line data is only valid after layout has run.
			yield return new WaitForEndOfFrame();

			// The sentinel keeps Peek from running empty, and the counter never reaches it. The
			// loop stops above i = 0, so the first line gets no newline. Example: with lines
			// starting at 0, 12 and 25, the stack holds 12, 25, MaxValue, and newlines go before
			// characters 12 and 25.
			_lineIndexStack.Push(int.MaxValue);

			for (var i = PlaceholderText.cachedTextGeneratorForLayout.lineCount - 1; i > 0; i--)
			{
				_lineIndexStack.Push(PlaceholderText.cachedTextGeneratorForLayout.lines[i].startCharIdx);
			}

			StartTimer(TEXT_SPEED);

			yield break;
		}

		protected override void OnTimerTick()
		{
			base.OnTimerTick();

			if (_currentDialogueTextStack != null && _currentDialogueTextStack.Count > 0 && _lineIndexStack != null && _lineIndexStack.Count > 0)
			{
				if (_lowMemActive)
				{
					FinishRunningText();
				}
				else
				{
					if (_stackCounter == _lineIndexStack.Peek())
					{
						BubbleText.text += "\n";
						_lineIndexStack.Pop();
					}
					BubbleText.text += _currentDialogueTextStack.Pop();

					_stackCounter++;
				}
			}
			else
			{
				ContinueIcon.SetActive(true);
				StopTimer();

				Invoke("ShowPointer", 3f);
			}
		}

		private void ShowPointer()
		{
			Pointer.SetActive(true);
		}

		private void HidePointer()
		{
			// Cancels a pending ShowPointer from a finished line so the pointer can't appear
			// later.
			CancelInvoke("ShowPointer");
			Pointer.SetActive(false);
		}
	}
}
