/*
 * Converts between Unix-second timestamps and DateTime or EpochTime values for JSON, and formats
 * dates and durations for display. CompletionTimeConverter shifts incoming server timestamps by
 * DateUtils.ClientServerTimeDiff, so that value has to be set before such JSON is read for the
 * result to match the client clock. DateTimeFromUnixConverter maps seconds directly, with no
 * offset. The display helpers take their date patterns and duration texts from Loca.Get keys, and
 * the two duration formatters share twoDigits for zero padding.
 */
using GalsaNia.Quatatia.Services;
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// JsonConverter to deserialize server time into EpochTime.
    /// Uses DateUtils.ClientServerTimeDiff to adapt to the client's time.
    /// </summary>
    public class CompletionTimeConverter : Newtonsoft.Json.JsonConverter
    {

        /// <summary>
        /// The value goes out as a JSON number, even though ReadJson also accepts numeric strings.
        /// </summary>
        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            writer.WriteValue(((EpochTime)value).ToLong());
        }

        /// <summary>
        /// Accepts a number or a numeric string of Unix seconds and adds ClientServerTimeDiff
        /// truncated to whole seconds; e.g. 1000 with a diff of 90.7 s gives EpochTime(1090), and a
        /// diff of -90.7 s gives 910, because the cast truncates toward zero. Any other token,
        /// including JSON null, or a string that does not parse as long, yields null.
        /// </summary>
        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
            {
                long timestamp = 0;
                string timestampString = (string)reader.Value;
                if (long.TryParse(timestampString, out timestamp))
                {
                    return new EpochTime(timestamp + ((long) DateUtils.ClientServerTimeDiff.TotalSeconds));
                }
            }
            else if (reader.TokenType == Newtonsoft.Json.JsonToken.Integer)
            {
                // Json.NET boxes integer tokens that fit in the long range as long, which is what
                // this unboxing cast expects.
                return new EpochTime((long)reader.Value + ((long)DateUtils.ClientServerTimeDiff.TotalSeconds));
            }
            return null;
        }

        /// <summary>
        /// Matches EpochTime exactly, so derived types are not handled by this converter.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return (typeof(EpochTime) == objectType);
        }
    }

    /// <summary>
    /// JSONConverter that uses long instead of a date which is best for USE-API communication.
    /// </summary>
    public class DateTimeFromUnixConverter : Newtonsoft.Json.Converters.DateTimeConverterBase
    {
        /// <summary>
        /// Writes whole Unix seconds through ToUnixTime, so any sub-second part of the DateTime is
        /// rounded away.
        /// </summary>
        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            writer.WriteValue(((DateTime)value).ToUnixTime());
        }

        /// <summary>
        /// Reads seconds from a number or a numeric string into a UTC DateTime, with no server
        /// offset; other tokens or unparsable text give null.
        /// </summary>
        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
            {
                long output = 0;
                string text = (string)reader.Value;
                if (long.TryParse(text, out output))
                {
                    return output.FromUnixTime();
                }
            }
            else if (reader.TokenType == Newtonsoft.Json.JsonToken.Integer)
            {
                return ((long)reader.Value).FromUnixTime();
            }
            return null;
        }
    }

	/// <summary>
	/// Utility class to process DateTimes.
	/// </summary>
	public static class DateUtils
	{
		/// <summary>
		/// Time difference between the client and server clock.
        /// Will be updated when communicating with the USE-API.
		/// If you ever need to build a server-time aware DateTime object, 
		/// sum this TimeSpan to DateTime.UtcNow.
		/// </summary>
		public static TimeSpan ClientServerTimeDiff { get; internal set; }

		/// <summary>
		/// Counts milliseconds since the Unix epoch, unlike ToUnixTime, which counts seconds; the
		/// epoch built here has unspecified Kind, which DateTime subtraction ignores.
		/// </summary>
		public static long GetTime()
		{
			return ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
		}

        /// <summary>
        /// Validates if the given DateTime is the same this day.
        /// </summary>
        /// <param name="date">The date to validate</param>
        /// <param name="useUtc">Use UTC date and now instead of local time</param>
        /// <returns></returns>
		public static bool DateEqualsToday(this DateTime date, bool useUtc = false)
		{
            // In UTC mode, a date of unspecified Kind is treated as local time by ToUniversalTime
            // before its day is compared; in the default mode, date is compared as it stands,
            // whatever its Kind, against the local day.
            if (useUtc)
            {
                return date.ToUniversalTime().Date.Equals(DateTime.UtcNow.Date);
            }
            return date.Date.Equals(DateTime.Now.Date);
		}

		/// <summary>
		/// The pattern comes from a localization key, so the output depends on the localized text
		/// and on the current culture used by DateTime.ToString.
		/// </summary>
		public static string DateString(DateTime date)
		{
            return formatDate(date, Loca.Get("date_format_string_full_date_unity"));
		}

		public static string DateOnlyString(DateTime date)
		{
            return formatDate(date, Loca.Get("date_format_string_day_only"));
		}

		public static string MessageDateString(DateTime date)
		{
            return formatDate(date, Loca.Get("date_format_string_message_date_unity"));
		}

		private static string formatDate(DateTime date, string format)
		{
			return date.ToString(format);
		}

		/// <summary>
		/// Generate a readable timestring (00:00:00) from a given amount of seconds.
		/// </summary>
		public static string timeString(float seconds)
		{
			if (seconds == 0)
				return "00:00:00";

			// Any fraction rounds up to the next whole second, so 3725.2 becomes 3726 and prints
			// 01:02:06; hours do not wrap at 24, so 90000 prints 25:00:00.
			if (seconds - Math.Floor(seconds) > 0)
				seconds = (float)Math.Floor(seconds) + 1;

			float s = seconds % 60;
			float m = (seconds - s) / 60;

			float minutes = m % 60;
			float hours = (m - minutes) / 60;

			return twoDigits(hours) + ":" + twoDigits(minutes) + ":" + twoDigits(s);
		}

		private static string twoDigits(float number)
		{
			// Pads only single digits; a value of 100 or more hours prints every digit.
			if (number < 10)
				return "0" + number.ToString();
            return number.ToString();
        }

		/// <summary>
		/// Rounds up to whole seconds and picks a band: under a minute, under an hour, under a day,
		/// or a day and more. forceSec adds the seconds to the hour band, and adds minutes and
		/// seconds to the day band.
		/// </summary>
		public static string timeSpanString(float seconds, bool forceSec = false)
		{
			if (seconds == 0)
				return "0 s";

			seconds = (float)Math.Ceiling(Convert.ToDouble(seconds));
			float s = seconds % 60;
			float m = (seconds - s) / 60;

			float minutes = m % 60;
			float hours = (m - minutes) / 60;
			if (hours <= 0)
			{
				// m is the total number of whole minutes, so this branch covers under 60 seconds;
				// e.g. 45 shows only the seconds.
				if (m <= 0)
				{
                    return Loca.Get("time_span_seconds", "seconds", ((int)s).ToString());
				}
                return Loca.Get("time_span_minutes_seconds", "minutes", ((int)minutes) + "", "seconds", twoDigits((int)s));
			}
			if (hours < 24)
			{
				if (forceSec)
                    return Loca.Get("time_span_hours_minutes_seconds", "hours", ((int)hours) + "", "minutes", twoDigits((int)minutes), "seconds", twoDigits((int)s));
                // Exact hours drop the minutes; e.g. 7200 s shows only 2 hours, while 7260 s shows
                // 2 hours and 01 minutes.
                if (minutes <= 0)
                    return Loca.Get("time_span_hours", "hours", ((int)hours).ToString());
				return Loca.Get("time_span_hours_minutes", "hours", ((int)hours).ToString(), "minutes", twoDigits((int)minutes));
			}
			// Example: 90061 s gives s = 1, minutes = 1 and hours = 25, then h = 1 and d = 1,
			// shown as 1 day and 1 hour unless forceSec is set; values in this band are not zero
			// padded.
			float h = hours % 24;
			float d = (hours - h) / 24;

			if (forceSec)
                return Loca.Get("time_span_days_hours_minutes_seconds", "days", ((int)d).ToString(), "hours", ((int)h).ToString(), "minutes", ((int)minutes).ToString(), "seconds", ((int)s).ToString());
            return Loca.Get("time_span_days_hours", "days", ((int)d).ToString(), "hours", ((int)h).ToString());
		}

		/// <summary>
		/// The result has Kind Utc; AddSeconds throws ArgumentOutOfRangeException for counts
		/// outside the DateTime range.
		/// </summary>
		public static DateTime FromUnixTime(this long unixTime)
		{
			var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return epoch.AddSeconds(unixTime);
		}
		/// <summary>
		/// Values of local or unspecified Kind are converted to UTC first; Convert.ToInt64 rounds
		/// to the nearest second with ties going to even, so 2.5 s gives 2 and 3.5 s gives 4.
		/// </summary>
		public static long ToUnixTime(this DateTime date)
		{
			var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return Convert.ToInt64((date.ToUniversalTime() - epoch).TotalSeconds);
		}

		//Add to DateTime extension method
		public static long GetRemainingSeconds(this DateTime date)
		{
			// date is taken to be UTC, since its Kind is not converted. The result turns negative
			// once the date has passed and is truncated toward zero, so 59.9 s remaining gives 59.
			return (long) (date - DateTime.UtcNow).TotalSeconds;
		}
	}
}
