/*
 * Condition that counts finished dialogues from a list of ids. Each DialogueFinishedMessage adds
 * one to Progress per matching id, skipping dialogues of Debug type, and CalcProgress contributes
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Assets.WonderlandEditor;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Dialogues.Messages;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	public class AnyDialogueFinishedCondition : VOCondition
	{
		private List<string> _attributes;

		[TypeConverter(typeof(CSVConverter))]
		public List<string> dialogue_ids
		{
			// The list is created on first read, so callers see null only if null was assigned
			// through the setter.
			get
			{
				if (_attributes == null)
				{
					_attributes = new List<string>();
				}
				return _attributes;
			}
			set { _attributes = value; }
		}

		public override string GetTaskText()
		{
			return string.Empty;
		}
		protected override int CalcProgress()
		{
			return 0;
		}
		protected override void Init()
		{
			Subscribe(_bus.Subscribe<DialogueFinishedMessage>(OnDialogueFinished));
		}

		void OnDialogueFinished(DialogueFinishedMessage msg)
		{
			// An id listed twice adds one for each copy.
			foreach (var doneDialogue in dialogue_ids)
			{
				if (doneDialogue == msg.Dialogue.Id && msg.Dialogue.type != GalsaNia.Quatatia.Modules.Dialogues.DialogueType.Debug)
				{
					Progress += 1;
				}
			}
		}
	}
}
