/*
 * Maps a park simulation reply from JSON: pending payments and support rewards, new daily tasks,
 * friend news, gift info, reward calendar data, and flags for a calendar advance and a day change.
 * Keys missing from the JSON leave their property at its default, which is null for the lists and
 * objects and false for the flags.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Friends.Backend;
using GalsaNia.Quatatia.Modules.RewardCalendar;
using GalsaNia.Quatatia.Modules.Support;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;


namespace GalsaNia.Quatatia.Park.Simulation
{
    public class ParkSimulationResponse
    {
        public ParkSimulationResponse()
        {
        }

        [JsonProperty("gifts_info")]
        public List<string> GiftsInfo { get; set; }

        [JsonProperty("pending_payments")]
        public List<VOUserPayment> Payments { get; set; }

        [JsonProperty("pending_support_rewards")]
        public List<VOSupportReward> PendingSupportRewards { get; set; }

        [JsonProperty("daily_tasks")]
        public List<Task> NewDailyTasks { get; set; }

        [JsonProperty("friend_news")]
        public GetFriendNewsResponse FriendNews { get; set; }

        [JsonProperty("calendar_advanced")]
        public bool CalendarAdvanced { get; set; }

        [JsonProperty("calendar_data")]
        public VORewardCalendarData CalendarData { get; set; }

        [JsonProperty("day_changed")]
        public bool DayChanged { get; set; }
    }
}
