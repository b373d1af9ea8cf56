/*
 * Condition fulfilled by one dialogue: its progress is 1 if the dialogue manager reports
 * dialogue_id as finished, else 0. Any DialogueFinishedMessage, whichever dialogue it is for,
 * triggers a recalculation.
 */
using System;
using Assets.WonderlandEditor;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Modules.Dialogues.Messages;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	public class DialogueFinishedCondition : VOCondition
	{
	    [System.ComponentModel.TypeConverter(typeof(GalsaNia.WonderlandEditor.DialogueFieldConverter))]
	    public string dialogue_id { get; set; }
		public override string GetTaskText()
		{
			return string.Empty;
		}

	    protected override int CalcProgress()
	    {
	        var diaManager = ServiceLocator.Instance.GetService<IDialogueManager>();
			// Queried fresh each time, so progress follows the manager's state rather than
			// counting messages.
			return diaManager.IsDialogueFinished(dialogue_id) ? 1 : 0;
	    }

	    protected override void Init()
		{
			Subscribe(_bus.Subscribe<DialogueFinishedMessage>(OnDialogueFinished));
		}

		void OnDialogueFinished(DialogueFinishedMessage msg)
		{
			RefreshProgress();
		}
	}
}
