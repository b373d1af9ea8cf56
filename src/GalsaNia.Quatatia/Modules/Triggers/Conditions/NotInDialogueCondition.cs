/*
 * A trigger condition whose Progress is 1 while no dialogue is running and 0 while one is, flipped
 * by dialogue start and finish messages on the bus.
 */
namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    using System;
    using GalsaNia.Quatatia.Modules.Dialogues.Messages;
    
	[Serializable]
	public class NotInDialogueCondition : VOCondition
	{
		protected override int CalcProgress()
		{
			return 1;
		}
		
        public override int Progress
        {
            get
            {
				return base.Progress;
			}
            set
            {
                base.Progress = value;
            }
        }

		protected override void Init()
		{
			Subscribe(_bus.Subscribe<DialogueFinishedMessage>(OnDialogueFinished));
			Subscribe(_bus.Subscribe<DialoguePlayerStartedMessage>(OnDialogueBegan));
            // Starting at 1 makes the condition count as met until a dialogue start message
            // arrives.
            Progress = 1;
		}

		private void OnDialogueBegan(DialoguePlayerStartedMessage obj)
		{
			// Progress stays 0 until a dialogue finish message arrives.
			Progress = 0;
		}

		private void OnDialogueFinished(DialogueFinishedMessage obj)
		{
			Progress = 1;
		}

		public override string GetTaskText()
		{
			return string.Empty;
		}
	}
}
