/*
 * Widget listing the player's unlocked package offers. Init creates the list provider once,
 * subscribes to UnlockedPaymentPackagesChangedMessage and fills the list. Each change message
 * shows a popup when it carries a newly unlocked package, then rebuilds the list. RefreshList does
 * nothing while the premium payment manager is not initialized. The change message that manager
 * publishes when the payment module finishes initializing triggers the later refresh.
 */
using System;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Payment.Premium;
using GalsaNia.Quatatia.Payment.Premium.Scripts;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using Alvario.Modules.Payment;

namespace Assets.Quatatia.Payment.Premium.Scripts
{
    public class PaymentPackagePreviewWidget : ViewModelBehavior
    {
        public ListConfig PackageList;

        private ListProvider<VOPaymentConfig, PaymentPackageViewModel> _packageConfig;
        private IPremiumPaymentManager _premiumPaymentManager;

        protected override void Init()
        {
            base.Init();

            if(_packageConfig == null)
            {
                _packageConfig = new ListProvider<VOPaymentConfig, PaymentPackageViewModel>(PackageList)
                {
                    UpdateDelegate = UpdatePackage,
                };
            }

            AddSubscribtionForCleanup(
                _bus.Subscribe<UnlockedPaymentPackagesChangedMessage>(OnPaymentPackagesChanged));

            RefreshList();
        }

        void OnTasksReceived(TasksReceivedMessage obj)
        {
            RefreshList();
        }

        void UpdatePackage(PaymentPackageViewModel comp, VOPaymentConfig data)
        {
            // UseSmallIcon is set before Package because the Package setter runs Refresh at once,
            // and Refresh reads the flag.
            comp.UseSmallIcon = true;
            comp.Package = data;
        }


        /// <summary>
        /// RefreshList relies on the manager fetched here.
        /// </summary>
        protected override void registerServices ()
        {
            base.registerServices ();
            _premiumPaymentManager = _serviceLocator.GetService<IPremiumPaymentManager> ();
        }


        private void OnPaymentPackagesChanged(UnlockedPaymentPackagesChangedMessage obj)
        {
            // Only UnlockPaymentPackage sends a non-null package; removals and payment module
            // initialization send null and only cause a refresh.
            if (obj.NewPackage != null)
            {
                PremiumPackagesNotificationData notificationData = new PremiumPackagesNotificationData
                {
                    PackageConfig = obj.NewPackage
                };

                NotificationConfig notificationConfig = new NotificationConfig(typeof(PremiumPackagesNotification), null, notificationData);
                _bus.Publish(new ShowPopupMessage(this, notificationConfig));
            }

            RefreshList();
        }

        private void RefreshList()
        {
            if (_premiumPaymentManager.IsInitialized == false)
            {
                //Refresh later
                return;
            }

            IEnumerable<VOPaymentConfig> configs = _premiumPaymentManager.GetUnlockedPaymentPackageConfigs();
            
            _packageConfig.UpdateData(configs);
        }

    }
}
