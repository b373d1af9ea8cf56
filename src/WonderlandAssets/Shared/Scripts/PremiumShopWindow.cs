/*
 * Premium shop window that lists the payment module's common payment items in a swipe list.
 * OnAwake creates the content provider once, wiring update and reset delegates that set or clear
 * each item view's config. Init fills the provider from the payment module each time the window
 * initializes, and LateInit then jumps to the last page.
 */
using Assets.Quatatia.Payment.Premium.Scripts;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment.Premium.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;
using Alvario.Modules.Core;
using Alvario.Modules.Payment;

namespace GalsaNia.Quatatia.Payment.Premium
{
    public class PremiumShopWindow : BaseWindow
    {
        public Text Title;

        public SwipeListConfig PaymentItemSwipeList;
        private SwipeListContentProvider<PaymentItemViewModel, VOPaymentConfig> _paymentItemsContentProvider;
        private PaymentModule _paymentModule;

        public override void OnAwake()
        {
            base.OnAwake();
            if (_paymentItemsContentProvider == null)
            {
                _paymentItemsContentProvider = new SwipeListContentProvider<PaymentItemViewModel, VOPaymentConfig>(
                    PaymentItemSwipeList)
                {
                    UpdateDelegate = UpdatePaymentItem,
                    ResetDelegate = ResetPaymentItem
                };
            }
        }

        private void ResetPaymentItem(PaymentItemViewModel comp, int index)
        {
            comp.PaymentConfig = null;
        }

        private void UpdatePaymentItem(PaymentItemViewModel comp, VOPaymentConfig data, int index)
        {
            comp.PaymentConfig = data;
        }

        protected override void Init()
        {
            base.Init();

            _paymentModule = ModuleManager.GetModule<PaymentModule>();

            // Only the common category is listed here; package offers are shown by the package
            // widgets.
            _paymentItemsContentProvider.UpdateData(_paymentModule.GetPaymentItems(PaymentItemCategory.common));
            PaymentItemSwipeList.UpdateDataProvider(_paymentItemsContentProvider);
        }

        protected override void LateInit()
        {
            base.LateInit();

            if (_paymentItemsContentProvider.PageCount > 0)
            {
                // PageCount - 1 is the last page index, e.g. 3 pages gives page 2; the guard
                // avoids jumping to -1 when the list is empty.
                _paymentItemsContentProvider.JumpToPage(_paymentItemsContentProvider.PageCount - 1);    
            }
        }
    }
}
