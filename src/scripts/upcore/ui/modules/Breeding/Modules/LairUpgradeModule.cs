/*
 * Upgrade module for the lair that passes all its dependencies unchanged to UpgradeModule and
 * replaces only the upgrade popup. When no upgrade is left, the popup reports the maximum reached.
 * When the next upgrade is not yet allowed, it reports the required level. Otherwise it asks for
 * confirmation before starting the upgrade.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Core.Messages;
using System.Collections.Generic;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.PushNotifications;
using GalsaNia.Quatatia.Modules.Animals.Park;

namespace GalsaNia.Quatatia.Modules.Breeding.Modules
{
	public class LairUpgradeModule : UpgradeModule
	{
		public LairUpgradeModule (
			string upgradeType,
			IEnumerable<VOUpgradeTemplate> upgradeTemplates, 
			List<VOUpgrade> upgrades, 
			IUpgradable upgradable,
			IMessageBus messageBus,
			IPaymentManager paymentManager,
			IUserLevelProvider userLevel,
			bool showUpgradePin,
			ISettingsManager settings,
			IConstructionManager construction,
			IPushNotificationsManager pushNotifications) : base(upgradeType, upgradeTemplates, upgrades, upgradable, messageBus, paymentManager, userLevel, showUpgradePin, settings, construction, pushNotifications) {
		}
			
		/// <summary>
		/// Checks run in this order, so a lair at its last upgrade shows the maximum message and
		/// never reaches the level check.
		/// </summary>
		protected override void ShowUpgradePopup() {
			var nextUpgrade = GetNextPossibleUpgrade ();

			if(nextUpgrade == null) {
				_messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("max_upgrades_reached_lair_text"),
					Loca.Get("max_upgrades_reached_lair_title"), "icon_level_aufstieg"));
				return;
			}

			if (!NextUpgradeAllowed()) {
				// The locked message names the next upgrade's MinLevel as the level needed.
				_messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("popup_upgrade_locked_text", "level", GetNextPossibleUpgrade().MinLevel.ToString()),
					Loca.Get("popup_upgrade_locked_title"), "icon_lock_grey"));
				return;
			}
				
			// The confirmation callback captures the upgrade found when the popup opened, and the
			// popup lists that upgrade's price.
			var notificationConfig = NotificationConfigBuilder.CreatePopupNotificationConfig (Loca.Get("confirm_upgrade_lair_title"), Loca.Get("confirm_upgrade_lair_text"), (INotification a) => StartUpgrade(nextUpgrade), new[] { nextUpgrade.Price }, "icon_level_aufstieg", null, 
				"alert_button_yes");

			_messageBus.Publish(new ShowPopupMessage(this, notificationConfig));
		}
	}
}
