/*
 * Paid request bought with quantity 1. After the base payment step runs, it raises the user's
 * MaxFriendSlots by one.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Friends.Payment {
    public class ExtendMaxFriendSlotsCommand : BasePaymentRequest<ExtendMaxFriendSlotsCommand> {
        public const string BUY_OPTION = "extend_max_friends";
        private IUserFriendsInfo _friendInfo;

        public ExtendMaxFriendSlotsCommand(IUserFriendsInfo friendInfo, IBasePrice price) : base(price, 1) {
            _friendInfo = friendInfo;
        }

        protected override void ExecuteCommand() {
            base.ExecuteCommand();
            // Each successful execution adds exactly one slot. No upper limit is checked here.
            _friendInfo.MaxFriendSlots += 1;
        }

        protected override void AddTransferData(Dictionary<string, object> data) {
            base.AddTransferData(data);
        }

        public override string CommandName {
            get { return "extendMaxFriendSlots"; }
        }
    }
}
