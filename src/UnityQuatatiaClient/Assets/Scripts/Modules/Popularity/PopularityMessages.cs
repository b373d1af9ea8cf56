/*
 * Bus messages for popularity changes. EntityPopularityChangedMessage carries the old and new
 * values. PopularityChangedMessage carries the level info and whether the change concerns the own
 * park. Properties are set only in the constructors, so a message stays fixed once built.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Popularity
{
    public class EntityPopularityChangedMessage : MessageBase
    {
        public EntityPopularityChangedMessage(object sender, int oldPopularity, int newPopularity)
            : base(sender)
        {
            OldPopularity = oldPopularity;
            NewPopularity = newPopularity;
        }

        public int NewPopularity { get; private set; }

        public int OldPopularity { get; private set; }
    }

    public class PopularityChangedMessage : MessageBase
    {
        public PopularityChangedMessage(object sender, IPopularityLevel popularityInfo, bool ownPark)
            : base(sender)
        {
            PopularityInfo = popularityInfo;
            IsOwnPark = ownPark;
        }

        public bool IsOwnPark { get; private set; }

        public IPopularityLevel PopularityInfo { get; private set; }
    }
}
