/*
 * Decides when the rating popup appears and acts on the chosen rating. Show raises a persisted
 * show counter and publishes a popup message on the bus. The popup's rate button calls back into
 * Rate with the star value the notification holds. A stored flag, set by DontShowAgain, suppresses
 * every later call to Show.
 */
using System;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using UnityEngine.UI;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine.EventSystems;
using GalsaNia.Core.Application;

namespace GalsaNia.Quatatia.Modules.Rating
{
	public class RatingManager : InitializableService, IRatingManager
	{
		/// <summary>
		/// Public so that RatingNotification can read how often the popup has been shown.
		/// </summary>
		public static string PlayerPrefsCounterKey = "Zoo2_Rating_trigger_count";
		private const string PlayerPrefsKey = "Zoo2_Rating_hide";

		public RatingManager(IMessageBus messageBus) : base(messageBus)
		{
		}

		protected override void InitializeSelf()
		{
			IsInitializedSelf = true;
		}

		protected override void DeInitializeSelf()
		{
		}

		public void Rate(int rating = 0)
		{
			// Ratings of 4 or 5 open the store page and stop further prompts. Ratings of 0 to 3
			// open the localized feedback URL.
			if (rating > 3) {
				DontShowAgain();
				Application.OpenURL("market://details?id=com.alvario.zoo2animalpark");
			} else {
				Application.OpenURL(Loca.Get("feedback_url").Trim());
			}
		}

		public void DontShowAgain()
		{
			PlayerPrefs.SetInt(PlayerPrefsKey, 1);
		}

		public void Show()
		{
			// The popup shows unless the hide flag exists and equals 1.
			if (!PlayerPrefs.HasKey(PlayerPrefsKey) || PlayerPrefs.GetInt(PlayerPrefsKey) != 1) {
				int triggerCount = 0;
				if (PlayerPrefs.HasKey(PlayerPrefsCounterKey)) {
					triggerCount = PlayerPrefs.GetInt(PlayerPrefsCounterKey);
				}
				// The incremented count is stored, but triggerCount keeps the old value, so it is
				// 0 on the very first show.
				PlayerPrefs.SetInt(PlayerPrefsCounterKey, triggerCount + 1);

				var data = new RatingNotificationData {
					Title = Loca.Get("label_ratingtitle")
				};

				// On the first show (triggerCount 0) a negative "not now" button is added. Later
				// shows offer only the rate button.
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(RatingNotification), triggerCount != 0 ? new NotificationButton[] {
					new NotificationButton(Loca.Get("button_rating"), OnRateButtonClicked, NotificationButtonType.Standard)
				} : new NotificationButton[] {
					new NotificationButton(Loca.Get("button_rating"), OnRateButtonClicked, NotificationButtonType.Standard),
					new NotificationButton(Loca.Get("alert_button_not_now"), null, NotificationButtonType.Negative),
				}, data
				)));
			}
		}

		private void OnRateButtonClicked(INotification notification)
		{
			// Reads the star value that the popup last committed through SetRating.
			Rate((notification as RatingNotification).RatingValue);
		}

	}



}
