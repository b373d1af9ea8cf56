/*
 * Popup for milling several units of one craftable item into Dust, with a pager for the amount and
 * a live price. ProcessData stores the craftable and sets up the pager from the data's maximum,
 * then computes the shown gain. Init shows the player's current Dust balance, read through the
 * balance provider fetched in registerServices. The chosen amount is read back through
 * SelectedAmount when the popup is confirmed.
 */
using GalsaNia.Scripts.Components;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Crafting
{
    public class MillCraftableNotification : AbstractNotification<MillCraftableNotificationData>
    {
        public AmountPager AmountPager;
        public PriceDisplayConfig Price;
        public Text DustCount;

        CraftableInfo _craftable;

        IBalanceProvider _balanceProvider;

        public CraftableInfo Craftable {
            get {
                return _craftable;
            }
        }

        protected override void registerServices() {
            base.registerServices();
            _balanceProvider = _serviceLocator.GetService<IBalanceProvider>();
        }

        public int SelectedAmount {
            get {
                return AmountPager.CurrentAmount;
            }
        }

        protected override void ProcessData(MillCraftableNotificationData data) {
            _craftable = data.Craftable;
            // The pager gets 1 and then the maximum amount twice; the pager must be set before
            // RefreshPrice, which reads its current amount.
            AmountPager.Init(1, data.MaxAmount, data.MaxAmount);
            RefreshPrice();
        }

        protected override void Init() {
            base.Init();
            // The balance is written once here and is not updated by anything else in this class.
            DustCount.text = _balanceProvider.GetBalance(Currency.Dust).ToString();
        }

        /// <summary>
        /// Shown gain is DustGain times the pager amount, e.g. DustGain 5 and amount 3 display 15
        /// Dust; ProcessData calls this once.
        /// </summary>
        public void RefreshPrice() {
            Price.Price = new VOPrice(_craftable.DustGain * (uint) AmountPager.CurrentAmount, Currency.Dust);
        }
    }

    /// <summary>
    /// Carries the craftable and the largest amount the pager may offer, and requests a
    /// normal-priority popup shown as an overlay.
    /// </summary>
    public class MillCraftableNotificationData : BaseNotificationData
    {
        public CraftableInfo Craftable { get; set; }
        public int MaxAmount { get; set; }
        public override PopupPriority Priority {
            get { return PopupPriority.PRIORITY_NORMAL; }
        }

        public override WindowMode WindowMode {
            get {
                return global::WindowMode.ShowOverlay;
            }
        }
    }
}
