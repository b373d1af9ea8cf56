/*
 * One month of a reward calendar: its month number and name, its visualizable rewards, and a
 * default reward.
 */
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.RewardCalendar
{
    public interface IRewardCalendarTemplate
    {
        int Month { get; }

        IEnumerable<IVisualizableAction> Rewards { get; }

        IVisualizableAction DefaultReward { get; }

        string GetMonthName();
    }
}
