/*
 * Command for friend points received from a friend, sent by FriendNewsReceived for each entry with
 * Received above zero. It credits the Friend_point balance locally by the amount and sends the
 * invite id and amount.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Modules.Friends.Points {
    public class FetchReceivedPointsCommand : AbstractCommand {
        private MongoId _inviteId;
        private int _amount;

        public FetchReceivedPointsCommand(MongoId inviteId, int amount) {
            _inviteId = inviteId;
            _amount = amount;
        }

        protected override void ExecuteCommand() {
            // The local balance rises here, so a BalanceChanged subscriber such as
            // FriendBoosterViewModel can refresh its bar.
            var balanceUpdate = new BalanceChange();
            balanceUpdate.UpdateBalanceChange(Currency.Friend_point, _amount);
            ServiceLocator.Instance.GetService<IBalanceProvider>().UpdateBalance(balanceUpdate);
        }

        protected override void AddTransferData(Dictionary<string, object> data) {
            data.Add("invite_id", _inviteId);
            data.Add("amount", _amount);
        }

        public override string CommandName {
            get { return "fetchReceivedPoints"; }
        }
    }
}
