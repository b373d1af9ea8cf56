/*
 * Preset finish pin config with depth 2 that stays on click. Each read builds a fresh instance, so
 * two reads never compare equal.
 */
using GalsaNia.Quatatia.Modules.Pins;

namespace GalsaNia.Quatatia.Modules.Pins
{
    public class PinTemplate
    {
        public static PinConfig PIN_FINISH
        {
            get
            {
                var config = new PinConfig("fertig", PinBaseType.StandardPin)
                {
                    Depth = 2,
                    RemoveOnClick = false,
                };

                return config;
            }
        }
    }
}
