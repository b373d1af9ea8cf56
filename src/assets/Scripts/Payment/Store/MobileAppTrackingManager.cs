/*
 * Reports sessions and in-game events to the TUNE attribution SDK through static helpers. Track
 * initializes the SDK and marks existing users only on the first run of an install, which is
 * recorded by a PlayerPrefs flag. TrackEvent maps the Events enum to SDK event names and fields,
 * and ResumeFromBackground records a new session. Each method catches and discards any exception,
 * so tracking failures never reach the caller.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using GalsaNia.Quatatia.User;
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Payment.Store
{
	public class MobileAppTrackingManager : MonoBehaviour
	{
		private const string AdvertiserId = "YOUR_ADVERTISER_ID";
		private const string ConversionKey = "YOUR_CONVERSION_KEY";

		public static void Track(bool userExist = false)
		{
			try
			{
				TuneSDK.Tune.Init(MobileAppTrackingManager.AdvertiserId, MobileAppTrackingManager.ConversionKey);
				// The flag persists across launches, so SetExistingUser is sent at most once per
				// install.
				if (!PlayerPrefs.HasKey("trackedByMAT"))
				{
					if (userExist)
						TuneSDK.Tune.SetExistingUser(true);

					PlayerPrefs.SetInt("trackedByMAT", 1);
				}

				if (Debug.isDebugBuild)
				{
					Debug.Log("MAT Debug Start");
					TuneSDK.Tune.SetDebugMode(true);
				}
				else
					TuneSDK.Tune.SetDebugMode(false);

				// Uses the user's payment id as the SDK user id; with no user loaded this throws
				// into the catch and the session is not measured.
				TuneSDK.Tune.SetUserId(ServiceLocator.Instance.GetService<IUserManager>().User.PaymentId.ToString());
				TuneSDK.Tune.MeasureSession();
			}
			catch(System.Exception)
			{ }
		}

	    public enum Events
	    {
	        LevelUp,
	        Payment,
	        TutorialDone
	    }

		public static void TrackEvent(MobileAppTrackingManager.Events eventName, params object[] args)
		{
			try
			{
				TuneSDK.TuneEvent currentEvent = new TuneSDK.TuneEvent();

				switch (eventName)
				{
					case MobileAppTrackingManager.Events.LevelUp:
						currentEvent.name = "level_achieved";
						// args[0] must be the reached level as an int here, and a store Product in
						// the Payment case; a wrong type throws and is caught.
						currentEvent.level = (int)args[0];
						break;

					case MobileAppTrackingManager.Events.Payment:
	                    Product product = (Product)args[0];					
						TuneSDK.TuneItem item = new TuneSDK.TuneItem
	                    {
	                        name = product.definition.id
	                    };

	                    currentEvent.name = "purchase";
	                    // Revenue is the product's localized price in its ISO currency, not
	                    // converted.
	                    currentEvent.revenue = (double?)product.metadata.localizedPrice;
	                    currentEvent.currencyCode = product.metadata.isoCurrencyCode;
	                    currentEvent.eventItems = new TuneSDK.TuneItem[] { item };
						break;

					case MobileAppTrackingManager.Events.TutorialDone:
						currentEvent.name = "tutorial_complete";
						break;
				}

				TuneSDK.Tune.MeasureEvent(currentEvent);
			}
			catch(System.Exception)
			{ }
		}

		public static void ResumeFromBackground()
		{
			try
			{
				// Sessions on resume are measured only in non-debug builds with a loaded user.
				if (!Debug.isDebugBuild && ServiceLocator.Instance.GetService<IUserManager>().User != null)
					TuneSDK.Tune.MeasureSession();
			}
			catch(System.Exception)
			{ }
		}
	}
}
