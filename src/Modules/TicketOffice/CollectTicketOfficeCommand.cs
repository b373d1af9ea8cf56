/*
 * Collects the whole-coin part of a ticket office's money. ExecuteCommand takes the amount out of
 * the building data. AddTransferData reports it as "collected_money". PlayExecutionEffects flies a
 * coin effect from above the building to the balance widget and credits the player's balance only
 * when that effect is done.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.TicketOffice;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.TicketOffice
{
    public class CollectTicketOfficeCommand : AbstractCommand
    {
        public override string CommandName
        {
            get { return "collectTicketOffice"; }
        }

        private BuildingDataProvider _ticketOffice;

        /// <summary>
        /// This holds the amount shared by the execution, the transfer data and the effect
        /// callback.
        /// </summary>
        private int _collectedMoney;

        public CollectTicketOfficeCommand(BuildingDataProvider ticketOffice)
        {
            _ticketOffice = ticketOffice;
        }

        protected override void ExecuteCommand()
        {
            // The value is floored so only whole coins leave the office. For example, Money 12.7
            // collects 12 and leaves 0.7 behind.
            _collectedMoney = (int)Math.Floor(_ticketOffice.Data.TicketOfficeInfo.Money);

            _ticketOffice.Data.TicketOfficeInfo.Money -= _collectedMoney;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("collected_money", _collectedMoney);
        }

        protected override System.Collections.IEnumerator PlayExecutionEffects()
        {
            yield return base.PlayExecutionEffects();

            var ticketOfficeCell = _ticketOffice.Owner.Spatial.CenterCell;

            // move effect up
            ticketOfficeCell = Cell.GetCell(_ticketOffice.Owner.Spatial.CenterCell.X, _ticketOffice.Owner.Spatial.CenterCell.Y + 5);

            var screenPos = WorldGUIUtils.World2UIPosition(ticketOfficeCell.ToWorldPos(), "UI_Ingame");
            // The start point is moved one more unit up in UI space.
            screenPos.y += 1f;
            // make effect
            MoveSpriteVisualEffect effect = new CollectEffect(IconUtils.GetIcon("icon_currency_default"), screenPos, BalanceWidget.Instance.DEFAULT_DROP_LOCATION, _collectedMoney, true);
            // The balance changes only when the effect reports done, so the shown balance updates
            // after the animation.
            effect.SetOnDoneCallback(() =>
            {
                ServiceLocator.Instance.GetService<IBalanceProvider>().UpdateBalance(new BalanceChange(_collectedMoney, 0));
            });

            // The effect is not played here; it is published on the bus for whatever shows
            // effects.
            _messageBus.Publish(new EffectMessage(this, effect));
        }
    }
}
