/*
 * Collects an event decoration's currency drop. ExecuteCommand restarts the drop timer while the
 * related event is active and sets it to null otherwise. PlayExecutionEffects flies the event
 * currency icon from the decoration to the event button and credits the balance when the effect
 * finishes. The transfer data carries only the decoration instance id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.SpecialOffers;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Events {
	public class CollectEventDecoCommand : AbstractCommand {
		DecorationDataProvider _dataProvider;
		IBalanceProvider _balanceProvider;
		IEventManager _eventManager;

		public CollectEventDecoCommand(DecorationDataProvider dataProvider) {
			_dataProvider = dataProvider;
			_balanceProvider = ServiceLocator.Instance.GetService<IBalanceProvider>();
			_eventManager = ServiceLocator.Instance.GetService<IEventManager>();
		}

		public override string CommandName {
			get { return "collectEventDeco"; }
		}

		protected override void ExecuteCommand() {
			bool eventActive = _dataProvider.Owner.GetModule<EventDecoModule>().RelatedEvent.Active;
			_dataProvider.Data.EventCurrencyDropTime = eventActive ? EpochTime.FromDelta(_dataProvider.Template.EventInfo.DropDuration) : null;
		}

		protected override IEnumerator PlayExecutionEffects() {
			yield return base.PlayExecutionEffects();

			// The drop amount is truncated to int. The matching user event must be in
			// CurrentEvents or First throws, and its template must be a DecoEvent for the icon
			// lookup to work.
			int dropAmount = (int)_dataProvider.Template.EventInfo.DropAmount;
			var userEvent = _eventManager.CurrentEvents.First(e => e.EventId == _dataProvider.Template.EventInfo.EventId);
			string icon = (userEvent.Template as DecoEvent).CurrencyIcon;
			Vector2 screenPos = WorldGUIUtils.World2UIPosition(CellExtensions.ToWorldPos(_dataProvider.Owner.Spatial.CenterCell), "UI_Ingame");
			MoveSpriteVisualEffect effect = new CollectEffect(
				IconUtils.GetIcon(icon),
				screenPos + Vector2.up,
				EventButton.Instance.EVENT_DROP_LOCATION,
				dropAmount,
				playDrop: true,
				effectPrefab: "DroppedResourceEffect");
			// The event currency is credited only in the done callback, so the balance rises when
			// the flying icon arrives rather than when the command executes.
			effect.SetOnDoneCallback(() => {
				BalanceChange change = new BalanceChange();
				change.UpdateBalanceChange(Currency.Event, dropAmount);
				_balanceProvider.UpdateBalance(change);
			});
			_messageBus.Publish(new EffectMessage(this, effect));
		}

		protected override void AddTransferData(Dictionary<string, object> data) {
			data.Add("instance_id", _dataProvider.Id);
		}
	}
}
