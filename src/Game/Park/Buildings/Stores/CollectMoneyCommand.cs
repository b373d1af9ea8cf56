/*
 * Empties a store's money into the player's balance. ExecuteCommand takes the store's money as a
 * whole number, removes it from the store, plays a coin sound and counts a statistic, and the
 * transfer data sends the building id and that amount. The execution effect flies coins from above
 * the store to the balance widget. The balance is updated only when that effect finishes.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Payment;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Buildings.Stores {

    public class CollectMoneyCommand : AbstractCommand {
        private StoreModule _store;
        private int _collectMoney;
        private IBalanceProvider _balanceProvider;
        float _dropOffsetY = 1.0f;

        public CollectMoneyCommand(StoreModule store) {
            _store = store;
            _balanceProvider = ServiceLocator.Instance.GetService<IBalanceProvider>();
        }

        public override string CommandName {
            get { return "collectMoneyFromStore"; }
        }

        protected override void AddTransferData(Dictionary<string, object> data) {
            data.Add("building_instance_id", _store.Owner.GetModule<ParkObjectDataProvider>().Id);
            // _collectMoney is 0 until ExecuteCommand has run, so the amount sent depends on that
            // call coming first.
            data.Add("money", _collectMoney);
        }

        protected override void ExecuteCommand() {
            // If Money holds a fraction, say 12.7, the cast collects 12 and the subtraction leaves
            // 0.7 in the store.
            _collectMoney = (int)_store.StoreData.Money;

            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("collect_coin");
            
            _store.StoreData.Money = _store.StoreData.Money - _collectMoney;

            _statistics.IncrementStat("money_collected_from_store", 1);
        }

        protected override IEnumerator PlayExecutionEffects() {
            yield return base.PlayExecutionEffects();

            // The start point is the store's center cell mapped into "UI_Ingame" coordinates, then
            // raised by _dropOffsetY.
            Vector2 screenPos = _store.Owner.Spatial.CenterCell.ToWorldPos().World2UIPosition("UI_Ingame");

            var effect = new CollectEffect(
                IconUtils.GetIcon("icon_currency_default"),
                screenPos + Vector2.up * _dropOffsetY,
                BalanceWidget.Instance.DEFAULT_DROP_LOCATION,
                _collectMoney, playDrop: true);
            effect.SetOnDoneCallback(new OnEffectDone(() => {
                _balanceProvider.UpdateBalance(new BalanceChange(_collectMoney, 0));
            }));

            _messageBus.Publish(new EffectMessage(this, effect));
        }



    }
}
