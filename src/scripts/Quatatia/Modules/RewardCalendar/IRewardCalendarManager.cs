/*
 * Gives the calendar login data, the current month's template, and a Collect action.
 */
namespace GalsaNia.Quatatia.Modules.RewardCalendar
{
    public interface IRewardCalendarManager
    {
        IRewardCalendarData CalendarData { get; }

        IRewardCalendarTemplate GetCurrentMonth();

        void Collect();
    }
}
