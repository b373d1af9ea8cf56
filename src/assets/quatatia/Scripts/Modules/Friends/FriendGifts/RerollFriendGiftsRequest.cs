/*
 * A paid request that redraws the products offered by a pending gift selection. After the base
 * payment step, it rolls new product ids at the selection's level through the gifts manager and
 * stores them on the selection. It sends the selection id under "id".
 */
using System.Collections.Generic;

using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Modules.Friends.FriendGifts
{
    public class RerollFriendGiftsRequest : BasePaymentRequest<RerollFriendGiftsRequest>
    {
        VOFriendGiftSelection _selection;

        public RerollFriendGiftsRequest(VOFriendGiftSelection selection, IBasePrice price, uint amount = 1)
            : base(price, amount)
        {
            _selection = selection;
        }

        public override string CommandName
        {
            get
            {
                return "rerollFriendGifts";
            }
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            IFriendsManager manager = ServiceLocator.Instance.GetService<IFriendsManager>();
            var rolledProducts = manager.Gifts.RollFriendGifts(_selection.Level);

            // The ids are replaced on the same selection object that sits in the pending list, so
            // holders of that object see the new ids.
            _selection.ProductIds = rolledProducts;
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);

            data.Add("id", _selection.Id);
        }
    }
}
