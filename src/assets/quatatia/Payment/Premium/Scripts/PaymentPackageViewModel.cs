/*
 * View for one payment package that shows its icon, localized texts, rewards, price, discount flag
 * and time until expiry. Setting Package calls Refresh, which hides the object for a null package
 * and otherwise fills each UI field that is assigned. When Time is assigned, Refresh stores the
 * unlocked package's expiration, and Init starts a timer if one was stored. Each tick updates the
 * countdown; at zero it runs PaymentPackageExpiredCommand, stops the timer and asks a parent to
 * close the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Quatatia.Payment.Premium;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Payment.Premium.Commands;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Alvario.Modules.Core;
using Alvario.Modules.Payment;

namespace GalsaNia.Quatatia.Payment.Premium.Scripts
{
    public class PaymentPackageViewModel : ViewModelBehavior
    {
        public Image Icon;
        public Text Title;
        public Text Description;
        public Text SignText;
        public Animation Animation;
        public GameObject Effect;
        public Text Time;
        public GameObject BonusFlag;
        public Text BonusText;
        /// <summary>
        /// Expiration of the shown unlocked package; null means no countdown, and it is cleared
        /// when the package is set to null.
        /// </summary>
        private EpochTime _time;

        private VOPaymentConfig _package;

        public SwipeListConfig RewardsList;
        private SwipeListContentProvider<ActionViewModel, IVisualizableAction> _rewardsContentProvider;
        public Text PriceText;
        public IPremiumPaymentManager _premiumPaymentManager;

        private bool _useSmallIcon = false;

        /// <summary>
        /// Must be set before Package, since only Refresh reads it.
        /// </summary>
        public bool UseSmallIcon
        {
            get { return _useSmallIcon; }
            set { _useSmallIcon = value; }
        }

        /// <summary>
        /// The setter redraws at once, even if Init has not run yet.
        /// </summary>
        public VOPaymentConfig Package
        {
            get { return _package; }
            set
            {
                _package = value;
                Refresh();
            }
        }

        protected override void Init()
        {
            base.Init();

            if (_rewardsContentProvider == null)
            {
                _rewardsContentProvider = new SwipeListContentProvider<ActionViewModel, IVisualizableAction>(
                    RewardsList)
                {
                    UpdateDelegate = UpdateReward,
                    ResetDelegate = ResetReward
                };
            }

            // Refresh runs here so a package assigned earlier is drawn, and it fills _time before
            // the timer check below.
            Refresh();

            if (_time != null)
            {
                StartTimer(1);
            }
        }

        private void UpdateReward(ActionViewModel comp, IVisualizableAction data, int index)
        {
            comp.Action = data;
        }

        private void ResetReward(ActionViewModel comp, int index)
        {
            comp.Action = null;
        }

        private void Refresh()
        {
            if (_package == null)
            {
                gameObject.SetActive(false);
                _time = null;
                return;
            }

            gameObject.SetActive(true);

            // The public field may be left unassigned, so the manager is looked up on first use.
            if (_premiumPaymentManager == null)
            {
                _premiumPaymentManager = ServiceLocator.Instance.GetService<IPremiumPaymentManager>();
            }

            if (Animation != null)
            {
                Animation.Play("ButtonScaleWiggle");
                if (Effect != null)
                    Effect.SetActiveWithCheck(true);
            }

            if (Icon != null)
            {
                if (_package == null)
                {
                    gameObject.SetActive(false);
                    _time = null;
                    return;
                }

                // The small icon uses IconName as is; otherwise "_large" is appended, e.g. "chest"
                // becomes "chest_large". Appending the suffix never gives an empty string, so the
                // fallback below is reached only for small icons.
                var iconName = _useSmallIcon ? _package.IconName : _package.IconName + "_large";

                if (!string.IsNullOrEmpty(iconName))
                {
                    Icon.sprite = IconUtils.GetIcon(iconName);
                }
                else
                {
                    Icon.sprite = IconUtils.GetIcon("top_offer_chest_simple");
                }
            }

            // Localization keys come from the package id with dots turned into underscores, e.g.
            // "a.b" gives "a_b_name", "a_b_description" and "a_b_sign_text".
            string iconLocaName = _package.PackageId.Replace(".", "_");

            // Null when this package is not in the unlocked list.
            VOPaymentPackage activePackage =
                _premiumPaymentManager.UnlockedPackages.FirstOrDefault(each => each.Id == _package.PackageId);

            VOPaymentPackageTemplate paymentPackage =
                _premiumPaymentManager.PaymentPackageTemplates.FirstOrDefault(
                    each => each.PackageId == _package.PackageId);

            if (Title != null)
            {
                Title.text = Loca.Get(string.Format("{0}_name", iconLocaName));
            }

            if (Description != null)
            {
                Description.text = Loca.Get(string.Format("{0}_description", iconLocaName));
            }

            if (SignText != null)
            {
                SignText.text = Loca.Get(string.Format("{0}_sign_text", iconLocaName));
            }

            if (Time != null)
            {
                // Requires the package to be unlocked whenever a Time field is assigned, since the
                // expiration comes from the unlocked entry.
                _time = activePackage.PackageExpirationTime;
            }


            if (RewardsList != null)
            {
                // The provider is also created here because the Package setter can call Refresh
                // before Init.
                if (_rewardsContentProvider == null)
                {
                    _rewardsContentProvider = new SwipeListContentProvider<ActionViewModel, IVisualizableAction>(
                        RewardsList)
                    {
                        UpdateDelegate = UpdateReward,
                        ResetDelegate = ResetReward
                    };
                }

                // Rewards are listed as a premium currency grant equal to the package's Value,
                // followed by those of its Actions that implement IVisualizableAction, in their
                // order.
                IEnumerable<IVisualizableAction> rewards = new GrantBalanceAction[]
                {
                    new GrantBalanceAction
                    {
                        Amount = _package.Value,
                        Currency = Currency.Premium
                    },
                };

                rewards = rewards.Concat(_package.Actions.Where(e => e is IVisualizableAction).Cast<IVisualizableAction>());

                _rewardsContentProvider.UpdateData(rewards);
                RewardsList.UpdateDataProvider(_rewardsContentProvider);
            }

            PaymentModule paymentModule = ModuleManager.GetModule<PaymentModule>();

            Product product = paymentModule.GetProduct(_package.PackageId);

            if (PriceText != null)
            {
                PriceText.text = product.metadata.localizedPriceString;
            }

            if (BonusFlag != null)
            {
                // The flag is shown only for a positive discount; 20 gives the text "-20%".
                BonusFlag.gameObject.SetActive(paymentPackage.DiscountPercentage > 0);
                if (BonusFlag.gameObject.activeSelf)
                {
                    BonusText.text = "-" + paymentPackage.DiscountPercentage + "%";
                }
            }
        }

        protected override void OnTimerTick()
        {
            base.OnTimerTick();

            // Only Init starts the timer, and only after Refresh has set _time.
            long remainingSeconds = _time.GetRemainingSeconds();
            Time.text = DateUtils.timeSpanString(remainingSeconds, false);

            if (remainingSeconds <= 0)
            {
                PaymentPackageExpiredCommand command =
                    new PaymentPackageExpiredCommand(
                        _premiumPaymentManager.UnlockedPackages.FirstOrDefault(
                            each => each.Id == _package.PackageId),
                        _premiumPaymentManager);

                command.Execute();
                StopTimer();

                // DontRequireReceiver keeps this quiet when no parent has ClosePopup; inside
                // PremiumPackagesNotification that method closes the popup.
                SendMessageUpwards("ClosePopup", SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Shows this view model's package in its own PremiumPackagesNotification popup.
        /// </summary>
        public void OpenAsNotification()
        {
            PremiumPackagesNotificationData notificationData = new PremiumPackagesNotificationData
            {
                PackageConfig = Package
            };
            NotificationConfig notificationConfig = new NotificationConfig(typeof(PremiumPackagesNotification), null, notificationData);
            _bus.Publish(new ShowPopupMessage(this, notificationConfig));
        }

        public void Buy()
        {
            var paymentModule = ModuleManager.GetModule<PaymentModule>();
            paymentModule.Purchase(_package.PackageId);

            // Unlike the timer path, this uses Unity's default option, which requires some parent
            // to receive ClosePopup.
            SendMessageUpwards("ClosePopup");
        }
	}
}
