/*
 * Trigger action that runs a GetCurrentSpecialOffersCommand against the special offers manager
 * from the global service locator.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment.SpecialOffers;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
	/// <summary>
	/// Gets the current offers action.
	/// </summary>
	[Serializable]
	public class GetCurrentOffersAction : VOAction
	{
		public override void Execute (System.Collections.Generic.Dictionary<GlobalActionParam, object> globalActionParams)
		{
			var command = new GetCurrentSpecialOffersCommand(ServiceLocator.Instance.GetService<ISpecialOffersManager>());
			command.Execute();
		}
	}
}
