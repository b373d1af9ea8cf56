/*
 * Message types for the pin bus traffic. Show and hide messages carry the PinConfig through the
 * shared PinMessage base. HideAllPinsMessage names the provider whose pins are all hidden. Config
 * holds a reference to the sender's own instance, which the manager then tracks.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Pins.Scripts;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public abstract class PinMessage : MessageBase
    {
        public PinConfig Config;

        protected PinMessage(object sender, PinConfig config)
            : base(sender)
        {
            Config = config;
        }
    }

    public class ShowPinMessage : PinMessage
    {
        public ShowPinMessage(object sender, PinConfig config)
            : base(sender, config)
        {
        }
    }

    public class HidePinMessage : PinMessage
    {
        public readonly EffectConfig EffectConfig;

        public HidePinMessage(object sender, PinConfig config)
            : base(sender, config)
        {
        }
    }

    public class HideAllPinsMessage : MessageBase
    {
        public readonly IPinProvider Provider;

        public HideAllPinsMessage(object sender, IPinProvider provider)
            : base(sender)
        {
            Provider = provider;
        }
    }
}
