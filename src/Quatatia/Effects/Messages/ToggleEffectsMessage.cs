/*
 * Published by EffectManager when effect visibility changes; true means effects are shown.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Effects.Messages
{
    public class ToggleEffectsMessage : MessageBase
    {
        public bool EnableEffects;

        public ToggleEffectsMessage(object sender, bool enable) : base(sender)
        {
            EnableEffects = enable;
        }
    }
}
