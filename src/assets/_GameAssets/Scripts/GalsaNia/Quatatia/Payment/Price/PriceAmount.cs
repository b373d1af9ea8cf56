/*
 * Price decorator that multiplies an inner price's amount by a count. Level, type, icon, tooltip
 * and confirmation queries are delegated to the inner price.
 */
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;

namespace GalsaNia.Quatatia.Payment
{
    public class PriceAmount : IBasePrice
    {
        private IBasePrice _price;
        public IBasePrice Price { get { return _price; } }

        private uint _count;
        public uint Count { get { return _count; } }

        public PriceAmount(IBasePrice price, uint count)
        {
            _price = price;
            _count = count;
        }

        public uint Amount
        {
            // For example, an inner amount of 40 with count 3 gives 120; this is uint arithmetic,
            // so in an unchecked context it wraps past uint.MaxValue.
            get { return _price.Amount * _count; }
            // Assignments are ignored; the amount is always derived.
            set { }
        }

        public uint MinLevel { get { return _price.MinLevel; } }

        public PriceType Type { get { return _price.Type; } }

        public Sprite GetIcon()
        {
            return _price.GetIcon();
        }

        public IToolTipConfig GetToolTipConfig(PriceToolTipTrigger trigger)
        {
            return _price.GetToolTipConfig(trigger);
        }

        public bool UserConfirmationRequired { get { return _price.UserConfirmationRequired; } }
    }
}
