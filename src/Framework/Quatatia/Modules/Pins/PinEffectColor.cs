/*
 * Colour choices for a pin effect, with Default as the zero value.
 */
namespace GalsaNia.Quatatia.Modules.Pins
{
	public enum PinEffectColor
    {
        Default,
        Blue,
        Green,
        Yellow
    }
}
