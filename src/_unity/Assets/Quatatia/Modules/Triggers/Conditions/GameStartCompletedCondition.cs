/*
 * Condition that counts LoadingScreenHiddenMessage events: CalcProgress gives 0 and each such
 * message adds one to Progress, so every hiding of the loading screen counts, not only the first.
 */
using System;
using System.ComponentModel;
using GalsaNia.Quatatia.Modules.Windows.Messages;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	[Description("Is fulfilled when the loading screen is hidden after gameStart.")]
	public class GameStartCompletedCondition : VOCondition
	{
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
            Subscribe(_bus.Subscribe<LoadingScreenHiddenMessage>(OnFirstGameStart));
		}

		void OnFirstGameStart(LoadingScreenHiddenMessage msg)
		{
			Progress += 1;
		}
	}
}
