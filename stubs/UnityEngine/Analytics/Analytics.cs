// Part of the Unity engine stand-in: Unity Analytics: tracking does nothing (events are accepted and dropped).
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static AnalyticsResult SetUserId(string userId)
        {
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            return AnalyticsResult.Ok;
        }
    }

    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled
    }
}
