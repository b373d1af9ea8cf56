// Stands in for the TUNE (MobileAppTracking) SDK: tracking does nothing; nothing leaves the machine.
namespace TuneSDK
{
    public static class Tune
    {
        public static void Init(string advertiserId, string conversionKey)
        {
        }

        public static void SetExistingUser(bool existingUser)
        {
        }

        public static void SetDebugMode(bool debug)
        {
        }

        public static void SetUserId(string userId)
        {
        }

        public static void MeasureSession()
        {
        }

        /// <summary>
        /// Empty here, so no event is recorded or sent, unlike the SDK, which reports it.
        /// </summary>
        public static void MeasureEvent(TuneEvent tuneEvent)
        {
        }
    }

    public class TuneEvent
    {
        public string name;
        public int? level;
        public double? revenue;
        public string currencyCode;
        public TuneItem[] eventItems;
    }

    public class TuneItem
    {
        public string name;
    }
}
