/*
 * Converts collected video points into premium currency. Whole multiples of videos_per_premium are
 * paid out through the balance provider, the remainder stays as points, and a collect effect for
 * the paid amount is published on the bus.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Messages;
using UnityEngine;

namespace Quatatia.Alvario.Ads
{
	public class RedeemVideoPointsCommand : AbstractCommand
	{
		private UserAdInfos _adInfos;
		private IBalanceProvider _balance;
		public RedeemVideoPointsCommand(UserAdInfos adInfos)	
		{
			_adInfos = adInfos;
			_balance = ServiceLocator.Instance.GetService<IBalanceProvider>();
		}
		public override string CommandName
		{
			get { return "redeemVideoPoints"; }
		}
		protected override void ExecuteCommand()
		{
			var required = (int)Const.Get("videos_per_premium");
			// Integer division: 12 points with 5 required gives 2 and leaves 2 points; fewer
			// points than required gives 0.
			var toGive = _adInfos.VideoPoints / required;
			// Setting VideoPoints raises EventVideosChanged, so open overview windows refresh.
			_adInfos.VideoPoints = _adInfos.VideoPoints % required;
			_balance.UpdateBalance(new BalanceChange(0, toGive));
			MoveSpriteVisualEffect effect = new CollectEffect(IconUtils.GetIcon("icon_currency_premium"),new Vector3(0.5f, 0.5f), BalanceWidget.Instance.PREMIUM_DROP_LOCATION, toGive, true, "DroppedResourceEffect");
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new EffectMessage(this, effect));

		}
		
		protected override void AddTransferData (Dictionary<string, object> data)
		{
		}
	}
}
