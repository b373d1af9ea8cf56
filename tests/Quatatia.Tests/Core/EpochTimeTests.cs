/*
 * Checks the game clock's epoch times: a time built from a delta off the refreshed current time
 * reports its remaining seconds, compares with now, converts to a UTC DateTime from Unix seconds,
 * and shifts with Subtract and Add.
 */
using System;
using GalsaNia.Quatatia.Helper;
using Xunit;

namespace Quatatia.Tests.Core
{
    public class EpochTimeTests
    {
        [Fact]
        public void TimesCountFromTheGameClockAndMoveWithAddAndSubtract()
        {
            EpochTime.UpdateNow();
            EpochTime now = EpochTime.NOW();
            EpochTime inAnHour = EpochTime.FromDelta(3600);

            Assert.Equal(3600, inAnHour.GetRemainingSeconds());
            Assert.False(inAnHour.isPast());
            Assert.True(now < inAnHour);
            // DateTime is the value of ToLong read as seconds since the Unix epoch, in UTC.
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(inAnHour.ToLong()), inAnHour.DateTime);

            inAnHour.Subtract(TimeSpan.FromMinutes(90));
            Assert.True(inAnHour.isPast());
            // 3600 seconds less 90 minutes (5400 seconds) leaves -1800, so the remaining time goes
            // negative once the time has passed.
            Assert.Equal(-1800, inAnHour.GetRemainingSeconds());

            inAnHour.Add(1800);
            // Adding 1800 seconds back lands exactly on now, so both <= and >= hold.
            Assert.True(inAnHour <= now && inAnHour >= now);
        }
    }
}
