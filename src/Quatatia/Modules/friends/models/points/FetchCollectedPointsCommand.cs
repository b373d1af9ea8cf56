/*
 * Command sent by FriendVisitManager for collected friend points, both from news entries and after
 * an unpaid job. It carries an invite id and an amount. Unlike FetchReceivedPointsCommand, it does
 * not update the local balance provider.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Avatar;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Friends.Points {
    public class FetchCollectedPointsCommand : AbstractCommand {
        private MongoId _inviteId;
        private int _amount;

        public FetchCollectedPointsCommand(MongoId inviteId, int amount) {
            _inviteId = inviteId;
            _amount = amount;
        }
     
        protected override void ExecuteCommand() {

            new ProductsChanged {
                    ProductsChange = new List<ProductChanged>() {
                        new ProductChanged() {
                            ProductId = "product_friend_point",
                            Amount = _amount
                        }
                    }
                };
        }

        /// <summary>
        /// Same transfer keys as the other point commands. The commands differ only in CommandName
        /// and in ExecuteCommand.
        /// </summary>
        protected override void AddTransferData(Dictionary<string, object> data) {
            data.Add("invite_id", _inviteId);
            data.Add("amount", _amount);
        }

        public override string CommandName {
            get { return "fetchCollectedPoints"; }
        }
    }
}
