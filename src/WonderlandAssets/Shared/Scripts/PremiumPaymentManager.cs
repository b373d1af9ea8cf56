/*
 * Holds the player's unlocked premium packages and the payment templates, and sets up the payment
 * module once both the user data and the payment prototypes have arrived. The user-data message
 * supplies the payment id and the unlocked list, and the template response supplies configs, item
 * tiers and package templates. Each handler calls AttemptInitializePaymentModule, which returns
 * early until both halves are present, so the order in which they arrive does not matter.
 * Unlocking or removing a package edits the unlocked list and publishes
 * UnlockedPaymentPackagesChangedMessage, which the package widgets listen for. Simulation ticks
 * turn each reported payment into a FetchPaymentCommand.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Quatatia.Payment.Premium;
using Assets.Quatatia.Payment.Premium.Scripts;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Payment.Commands;
using GalsaNia.Quatatia.Payment.Premium;
using GalsaNia.Quatatia.Payment.Store;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;
using UnityEngine.Purchasing;
using Alvario.Modules.Core;
using Alvario.Modules.Payment;

namespace GalsaNia.Quatatia.Payment.Premium
{
    public class PremiumPaymentManager : InitializableService, IPremiumPaymentManager, ITemplateRequester
    {
        /// <summary>
        /// Null until the template response arrives; together with _paymentId it gates payment
        /// module setup.
        /// </summary>
        private List<VOPaymentConfig> _paymentConfigs;
        private IBalanceProvider _balanceProvider;
        private PaymentModule _paymentModule;
        /// <summary>
        /// Null until user data arrives; the second gate for payment module setup.
        /// </summary>
        private long? _paymentId;

        private List<VOPaymentItemTemplate> _paymentItems;
        private List<VOPaymentPackage> _unlockedPackages;
        private List<VOPaymentPackageTemplate> _paymentPackages;

        public PremiumPaymentManager(IMessageBus messageBus, IBalanceProvider balanceProvider)
            : base(messageBus)
        {
            _balanceProvider = balanceProvider;

            // Subscribed in the constructor rather than in InitializeSelf, so user data is
            // captured from construction on.
            _bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
        }

        public List<VOPaymentPackage> UnlockedPackages
        {
            get { return _unlockedPackages; }
        }

        public List<VOPaymentPackageTemplate> PaymentPackageTemplates
        {
            get { return _paymentPackages; }
        }

        private void RollbackPendingTransactions()
        {
        }

        void OnUserCanceled()
        {
            RollbackPendingTransactions();
        }

        void OnPaymentPurchase(Product product)
        {
            Debug.Log("[PaymentModule] User purchased product " + product.metadata.localizedTitle);
        }

        /// <summary>
        /// The product's definition id is used as the package id, so a successful purchase also
        /// ends that package's unlocked offer.
        /// </summary>
        void OnPaymentSuccessfully(Product product)
        {
            MobileAppTrackingManager.TrackEvent(MobileAppTrackingManager.Events.Payment, product);

            _bus.Publish(new ShowTextMessage(this, Loca.Get("popup_payment_successful_text"),
                Loca.Get("popup_payment_successful_title"), "icon_currency_premium"));

            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("level_up");

            RemovePaymentPackage(product.definition.id);

            Debug.Log("[PaymentModule] Payment server validated the user's purchase");
        }

        void OnPaymentInitialized()
        {
            Debug.Log("[PaymentModule] Payment successfully initialized");

            // A null package means listeners only rebuild their lists; PaymentPackagePreviewWidget
            // shows a popup only for a non-null package.
            _bus.Publish(new UnlockedPaymentPackagesChangedMessage(this, null));

            IsInitializedSelf = true;
        }


        void OnPaymentError(string msg)
        {
        }

        /// <summary>
        /// Expects the package templates and the unlocked list to be loaded. The expiration time is
        /// now plus the template's Duration, via EpochTime.FromDelta.
        /// </summary>
        public void UnlockPaymentPackage(string packageId)
        {
            VOPaymentPackageTemplate template = _paymentPackages.FirstOrDefault(each => each.PackageId == packageId);

            VOPaymentPackage unlocked = new VOPaymentPackage
            {
                Id = template.PackageId,
                PackageExpirationTime = EpochTime.FromDelta(template.Duration)
            };
            _unlockedPackages.Add(unlocked);

            // The message carries the unlocked config for the new package, which the preview
            // widget turns into a popup; FirstOrDefault gives null if the payment module has no
            // package item with that id.
            _bus.Publish(
                new UnlockedPaymentPackagesChangedMessage(this,
                    GetUnlockedPaymentPackageConfigs()
                        .FirstOrDefault(each => (MongoId) each.PackageId == (string) template.PackageId)));
        }

        /// <summary>
        /// Tolerates a null list and an unknown id, and publishes the change message in every case,
        /// with a null package so no popup appears.
        /// </summary>
        public void RemovePaymentPackage(string packageId)
        {
            if (_unlockedPackages != null)
            {
                VOPaymentPackage package = _unlockedPackages.FirstOrDefault(each => each.Id == packageId);

                if (package != null)
                {
                    _unlockedPackages.Remove(package);
                }
            }

            _bus.Publish(new UnlockedPaymentPackagesChangedMessage(this, null));
        }

        /// <summary>
        /// Keeps the payment module's package-category items whose PackageId is in the unlocked
        /// list. Before user data arrives it returns an empty list. The Where is deferred, so the
        /// result reflects the unlocked list at the moment it is enumerated, not when this method
        /// was called.
        /// </summary>
        public IEnumerable<VOPaymentConfig> GetUnlockedPaymentPackageConfigs()
        {
            if (_unlockedPackages == null)
                return new List<VOPaymentConfig>();

            return _paymentModule.GetPaymentItems(PaymentItemCategory.package)
                .Where(each =>
                {
                    VOPaymentPackage unlocked = _unlockedPackages.FirstOrDefault(package => package.Id == each.PackageId);
                    if (unlocked == null)
                    {
                        return false;
                    }

                    return true;
                });
        }

        public IEnumerable<VOPaymentConfig> GetPaymentConfigs(PaymentItemCategory type)
        {
            return _paymentModule.GetPaymentItems(type);
        }

        public VOPaymentConfig GetPaymentConfig(string id)
        {
            return _paymentModule.GetPaymentConfigById(id);
        }

        public Product GetProductInfo(string packageId)
        {
            return _paymentModule.GetProduct(packageId);
        }

        public void BuyPackage(string packageId)
        {
            _paymentModule.Purchase(packageId);   
        }

        /// <summary>
        /// Marks the service initialized right away, separately from the payment module, whose own
        /// initialization publishes a change message later.
        /// </summary>
        protected override void InitializeSelf()
        {
            AddSubscribtionForCleanup(_bus.Subscribe<ParkBackendSimulationMessage>(OnSimTick));
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
        }

        private void OnUserReceived(UserDataReceivedMessage msg)
        {
            _paymentId = msg.UserData.PaymentId;
            _unlockedPackages = msg.UserData.UnlockedPaymentPackages;

            AttemptInitializePaymentModule();
        }

        /// <summary>
        /// Each payment reported in the tick is handled by its own FetchPaymentCommand, given this
        /// manager and the balance provider.
        /// </summary>
        private void OnSimTick(ParkBackendSimulationMessage msg)
        {
            if (msg.Simulation.Payments.Count > 0)
            {
                foreach (var payment in msg.Simulation.Payments)
                {
                    FetchPaymentCommand command = new FetchPaymentCommand(payment, this, _balanceProvider);
                    command.Execute();
                }
            }
        }

        /// <summary>
        /// Asks the "Payment" service's "getPaymentPrototypes" call; cached and fresh responses
        /// both go to the same handler.
        /// </summary>
        public ITemplateRequest GetRequest()
        {
            return new TemplateRequest<GetPaymentPrototypesResponse>(OnGetPaymentPrototypesResponse,
                "Payment", "getPaymentPrototypes");
        }

        /// <summary>
        /// Called from both the user-data and template handlers, so it can run more than once if
        /// either message repeats.
        /// </summary>
        private void AttemptInitializePaymentModule()
        {
            if (_paymentConfigs == null || _paymentId == null)
            {
                return;
            }

            _paymentModule = ModuleManager.GetModule<PaymentModule>();
            _paymentModule.SetPaymentItems(_paymentConfigs);
            _paymentModule.SetGameId(129);
            _paymentModule.SetPaymentUrl("https://payments.example/mobile/");
            _paymentModule.SetPlayerId(_paymentId.Value);
            _paymentModule.SetServerId(1);
            // Removing each handler before adding it keeps it attached only once when this method
            // runs again.
            _paymentModule.OnError -= OnPaymentError;
            _paymentModule.OnError += OnPaymentError;
            _paymentModule.OnPaymentInitialized -= OnPaymentInitialized;
            _paymentModule.OnPaymentInitialized += OnPaymentInitialized;
            _paymentModule.OnPaymentSuccessfully -= OnPaymentSuccessfully;
            _paymentModule.OnPaymentSuccessfully += OnPaymentSuccessfully;
            _paymentModule.OnPurchase -= OnPaymentPurchase;
            _paymentModule.OnPurchase += OnPaymentPurchase;
            _paymentModule.OnUserCanceled -= OnUserCanceled;
            _paymentModule.OnUserCanceled += OnUserCanceled;
            _paymentModule.Initialize();
        }

        /// <summary>
        /// Configs that match a package template keep their own Actions; every other config takes
        /// the Actions of the item tier its Value reaches.
        /// </summary>
        private void OnGetPaymentPrototypesResponse(GetPaymentPrototypesResponse result, bool loadedFromCache)
        {
            _paymentConfigs = result.PaymentConfigs;
            _paymentItems = result.PaymentItems;
            _paymentPackages = result.PaymentPackages;

            foreach (var config in _paymentConfigs)
            {
                if (_paymentPackages.FirstOrDefault(each => each.PackageId == config.PackageId) != null)
                    continue;

                var paymentItem = GetPaymentItemForConfig(config);
                if (paymentItem != null)
                {
                    config.Actions = paymentItem.Actions;
                }
            }

            AttemptInitializePaymentModule();
        }

        /// <summary>
        /// Returns the last item in list order whose PremiumThreshold is at most the config's
        /// Value, or null if none is. For thresholds 0, 100 and 500 and a Value of 250, it returns
        /// the item with 100.
        /// </summary>
        private VOPaymentItemTemplate GetPaymentItemForConfig(VOPaymentConfig config)
        {
            VOPaymentItemTemplate returnItem = null;
            foreach (var item in _paymentItems)
            {
                if (config.Value >= item.PremiumThreshold)
                {
                    returnItem = item;
                }
            }

            return returnItem;
        }

        /// <summary>
        /// Shows the premium shop window as an overlay with the balance visible.
        /// </summary>
        public void OpenPaymentWindow()
        {
            _bus.Publish(new Navigate(this, typeof (PremiumShopWindow), NavigateAction.Show,
                WindowMode.ShowOverlay | WindowMode.ShowBalance));
        }

        bool IPremiumPaymentManager.IsInitialized
        {
            get { return IsInitialized; }
        }
    }
}
