/*
 * Payment request sent as "claimFriendBooster". It buys one booster, priced in Friend_point
 * currency at the value of the friend_booster_price constant. ExecuteCommand runs the base step
 * first and then adds a booster from the given template. AddTransferData adds the new booster's
 * instance id, so it relies on ExecuteCommand having run.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Booster;
using System.Collections.Generic;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Friends {
    public class ClaimBoosterRequest : BasePaymentRequest<ClaimBoosterRequest> {
        IBoosterManager _boosterManager;
        IBoosterTemplate _boosterTemplate;
        /// <summary>
        /// Set only in ExecuteCommand, and read by AddTransferData.
        /// </summary>
        IBooster _booster;

        public ClaimBoosterRequest(IBoosterTemplate template, IBoosterManager boosterManager) 
            : base(GetPrice(), 1) {
            _boosterTemplate = template;
            _boosterManager = boosterManager;
        }

        public override string CommandName {
            get {
                return "claimFriendBooster";
            }
        }

        /// <summary>
        /// Static because it runs inside the constructor's base call, where no instance state is
        /// available yet.
        /// </summary>
        private static IBasePrice GetPrice() {
            uint price = (uint)Const.Get("friend_booster_price");
            return new VOPrice(price, Currency.Friend_point);
        }
        
        protected override void ExecuteCommand() {
            base.ExecuteCommand();
            _booster = _boosterManager.AddBooster((string)_boosterTemplate.Id);
        }
        
        protected override void AddTransferData(Dictionary<string, object> data) {
            base.AddTransferData(data);
            // _booster is null until ExecuteCommand has run.
            data.Add("booster_instance_id", _booster.Id);
        }
    }
}
