/*
 * Trigger action that marks the current user's tutorial as finished, reports the tutorial-done
 * tracking event and announces it with a TutorialFinishedMessage on the bus.
 */
namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
	using System;
	using System.Collections.Generic;

	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.User;
	using GalsaNia.Quatatia.User.Messages;
	using GalsaNia.Core.Messages;

	[Serializable]
	public class SetTutorialFinishedAction : VOAction
	{
		public SetTutorialFinishedAction() {}

		public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
		{
			// The flag is set before publishing, so subscribers already see TutorialFinished as
			// true.
			ServiceLocator.Instance.GetService<IUserManager>().User.TutorialFinished = true;
			GalsaNia.Quatatia.Payment.Store.MobileAppTrackingManager.TrackEvent(GalsaNia.Quatatia.Payment.Store.MobileAppTrackingManager.Events.TutorialDone);
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new TutorialFinishedMessage(this));
		}

	}
}
